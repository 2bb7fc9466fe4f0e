/*
 * Particle system whose constructor fills every setting for a grey explosion. It uses up to 10000
 * particles that live about two seconds plus random extra time, with no gravity. The particles
 * spin and grow from size 10 to between 100 and 200 while slowing to zero, and are drawn with
 * additive blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.Particles
{
    public class TWExplosionSystem : TWParticleSystem
    {
        public TWExplosionSystem(TWWorld p_World) 
            : base (p_World)
        {
            m_Settings = new TWParticleSettings();
            m_Settings.TextureName = "Particles\\explosion";
            m_Settings.MaxParticles = 10000;

            m_Settings.Duration = TimeSpan.FromSeconds(2);

            m_Settings.DurationRandomness = 1;

            m_Settings.EmitterVelocitySensitivity = 1;

            m_Settings.MinHorizontalVelocity = 20;
            m_Settings.MaxHorizontalVelocity = 30;

            // A range from -20 to 20 sends particles both up and down.
            m_Settings.MinVerticalVelocity = -20;
            m_Settings.MaxVerticalVelocity = 20;

            m_Settings.Gravity = new Vector3(0, 0, 0);

            m_Settings.EndVelocity = 0;

            // Both color bounds are near-grey with full alpha.
            m_Settings.MinColor = new Color(128, 128, 128, 255);
            m_Settings.MaxColor = new Color(169, 169, 168, 255);

            m_Settings.MinRotateSpeed = -1;
            m_Settings.MaxRotateSpeed = 1;

            m_Settings.MinStartSize = 10;
            m_Settings.MaxStartSize = 10;

            m_Settings.MinEndSize = 100;
            m_Settings.MaxEndSize = 200;

            // Use additive blending.
            m_Settings.SourceBlend = Blend.SourceAlpha;
            m_Settings.DestinationBlend = Blend.One;           
        }
    }
}
