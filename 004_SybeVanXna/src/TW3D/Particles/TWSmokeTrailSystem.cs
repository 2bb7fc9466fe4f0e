/*
 * Configures a particle system for smoke trails by filling a fresh settings object in the
 * constructor: a smoke texture, room for 10000 particles, a three-second lifetime, weak
 * inheritance of emitter velocity, no gravity, and sprites that rotate and grow while
 * alpha-blended.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SybeVan.Xna.TW3D.Particles
{
	/// <summary>
	/// Custom particle system for creating atmospheric effects.
	/// </summary>
	public class TWSmokeTrailSystem : TWParticleSystem
	{
		#region Initialization


        public TWSmokeTrailSystem(TWWorld p_World)
            : base(p_World)
        {
            // The settings are built here because the base Init loads settings from content only
            // when a settings name is set; otherwise it uses this object.
            m_Settings = new TWParticleSettings();

            m_Settings.TextureName = "Particles\\smoke";
            // Sizes the particle array and vertex buffer in Init. The ring buffer in AddParticle
            // keeps one slot empty, so at most 9999 particles are live at once.
            m_Settings.MaxParticles = 10000;

            m_Settings.Duration = TimeSpan.FromSeconds(3);

            m_Settings.DurationRandomness = 1.5f;
            // AddParticle scales the emitter velocity by this before adding random spread; for
            // example, (10,0,0) becomes (1,0,0).
            m_Settings.EmitterVelocitySensitivity = 0.1f;
            m_Settings.MinHorizontalVelocity = 0;
            m_Settings.MaxHorizontalVelocity = 1;

            m_Settings.MinVerticalVelocity = -1;
            m_Settings.MaxVerticalVelocity = 1;

            m_Settings.Gravity = new Vector3(0, 0, 0);
            m_Settings.EndVelocity = 1;

            m_Settings.MinColor = new Color(96, 128, 160, 255);
			m_Settings.MaxColor = new Color(255, 255, 255, 128);

            // Nonzero rotate speeds make the base class choose the "RotatingParticles" technique.
            m_Settings.MinRotateSpeed = -4;
            m_Settings.MaxRotateSpeed = 4;

            m_Settings.MinStartSize = 2;
            m_Settings.MaxStartSize = 4;

            m_Settings.MinEndSize = 5;
            m_Settings.MaxEndSize = 15;

            m_Settings.SourceBlend = Blend.SourceAlpha;
            m_Settings.DestinationBlend = Blend.InverseSourceAlpha;
        }

		#endregion
	}   
}
