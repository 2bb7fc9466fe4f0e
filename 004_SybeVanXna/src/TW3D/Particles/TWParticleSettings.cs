/*
 * Settings for a particle system as public fields with defaults, so a caller sets only what
 * differs. The defaults give up to 100 white particles of size 100 that live one second, with no
 * velocity, gravity or rotation, drawn with alpha blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.Particles
{
    /// <summary>
    /// How a particle system looks and moves.
    /// </summary>
    public class TWParticleSettings
    {
        public string TextureName = null;
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness = 0;
        public float EmitterVelocitySensitivity = 1;
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;
        public Vector3 Gravity = Vector3.Zero;
        public float EndVelocity = 1;
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;
        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;
        /// <summary>
        /// Together these blend the particle's colour by its alpha over the background times one
        /// minus that alpha.
        /// </summary>
        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
