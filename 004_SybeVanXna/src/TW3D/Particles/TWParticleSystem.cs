using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SybeVan.Xna.TW3D.Particles
{
	/// <summary>
	/// Custom particle system for creating atmospheric effects.
	/// </summary>
	public class TWParticleSystem : TWRenderableObject
	{
		#region Fields

        /// <summary>
        /// If this is set, Init loads settings from content. Otherwise m_Settings must already be
        /// set, as TWSmokeTrailSystem does in its constructor.
        /// </summary>
        private String m_SettingsName;

        protected TWParticleSettings m_Settings;
		ContentManager content = null;
        Effect particleEffect;

		EffectParameter effectViewParameter;
		EffectParameter effectProjectionParameter;
		EffectParameter effectViewportHeightParameter;
		EffectParameter effectTimeParameter;

		ParticleVertex[] particles;

		DynamicVertexBuffer vertexBuffer;
		VertexDeclaration vertexDeclaration;

		/// <summary>
		/// Circular queue with four regions in order: active [firstActive, firstNew), new
		/// [firstNew, firstFree), free [firstFree, firstRetired), retired [firstRetired,
		/// firstActive). Every index moves forward only and wraps at particles.Length.
		/// </summary>
		int firstActiveParticle;
		int firstNewParticle;
		int firstFreeParticle;
		int firstRetiredParticle;
		float currentTime;

		/// <summary>
		/// Counts Draw calls. Retired particles store it in Time so they are freed only after a few
		/// frames.
		/// </summary>
		int drawCounter;

		#endregion

		#region Initialization


		static Random random = new Random();
		
		#endregion

		#region Initialization


        public TWParticleSystem(TWWorld p_Parent) 
			: base(p_Parent)
		{
			this.content = TWObject.Game.Content;
		}


		/// <summary>
		/// Initializes the particle system.
		/// </summary>
        public override bool Init()
		{
            if (!String.IsNullOrEmpty(m_SettingsName))
            {
                m_Settings = content.Load<TWParticleSettings>(m_SettingsName);
            }

            // The size is fixed here. One slot always stays empty to tell full from empty, so
            // 10000 slots hold at most 9999 live particles.
            particles = new ParticleVertex[m_Settings.MaxParticles];

            vertexDeclaration = new VertexDeclaration(ParticleVertex.SizeInBytes, ParticleVertex.VertexElements);
            vertexBuffer = new DynamicVertexBuffer(TWObject.GfxDevice, vertexDeclaration, m_Settings.MaxParticles, BufferUsage.WriteOnly);

			LoadParticleEffect();

			return true;
		}

		void LoadParticleEffect()
		{
			// Load the shader.
			particleEffect = content.Load<Effect>("Particles\\ParticleEffect");

			// Look up shortcuts for parameters that change every frame.
			EffectParameterCollection parameters = particleEffect.Parameters;

			effectViewParameter = parameters["View"];
			effectProjectionParameter = parameters["Projection"];
			effectViewportHeightParameter = parameters["ViewportHeight"];
			effectTimeParameter = parameters["CurrentTime"];

			// Set the values of parameters that do not change.
			parameters["Duration"].SetValue((float)m_Settings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(m_Settings.DurationRandomness);
			parameters["Gravity"].SetValue(m_Settings.Gravity);
            parameters["EndVelocity"].SetValue(m_Settings.EndVelocity);
			parameters["MinColor"].SetValue(m_Settings.MinColor.ToVector4());
			parameters["MaxColor"].SetValue(m_Settings.MaxColor.ToVector4());
			parameters["RotateSpeed"].SetValue(new Vector2(m_Settings.MinRotateSpeed, m_Settings.MaxRotateSpeed));
			parameters["StartSize"].SetValue(new Vector2(m_Settings.MinStartSize, m_Settings.MaxStartSize));
			parameters["EndSize"].SetValue(new Vector2(m_Settings.MinEndSize, m_Settings.MaxEndSize));

			// Load the texture.
			Texture2D texture = content.Load<Texture2D>(m_Settings.TextureName);
			
			parameters["Texture"].SetValue(texture);

			// Choose the appropriate effect technique. We support two different
			// versions, one that includes rotation of the particle sprites,
			// the other not. Doing it this way means that if all your particles
			// just use the same RotateSpeed value, you can choose the simpler
			// non-rotating technique, which will run faster because it does not
			// have to process that value on a per-vertex basis.
			string techniqueName;

            // The rotating technique is used unless both speeds are exactly zero.
            if (m_Settings.MinRotateSpeed == 0 && m_Settings.MaxRotateSpeed == 0)
			{
				techniqueName = "NonRotatingParticles";
			}
			else
			{
				techniqueName = "RotatingParticles";
			}

			particleEffect.CurrentTechnique = particleEffect.Techniques[techniqueName];
		}

		#endregion

		#region Update and Draw


		/// <summary>
		/// Updates the particle system.
		/// </summary>
        public override void Update(GameTime gameTime)
		{
			if (gameTime == null)
				throw new ArgumentNullException("gameTime");

            // Time advances before retiring, so ages use this frame's time.
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			// Retiring runs before freeing. A particle retired this frame is not freed until three
			// more draws have passed.
			RetireActiveParticles();
			FreeRetiredParticles();

			// If we let our timer go on increasing for ever, it would eventually
			// run out of floating point precision, at which point the particles
			// would render incorrectly. An easy way to prevent this is to notice
			// that the time value doesn't matter when no particles are being
			// drawn, so we can reset it back to zero any time the active queue
			// is empty. This means the player has to play for around an hour
			// without the game ever going blank for this problem to occur...
			if (firstActiveParticle == firstFreeParticle)
				currentTime = 0;

			// The retired region is empty, so no stored counter still refers to drawCounter and
			// resetting it is harmless.
			if (firstRetiredParticle == firstActiveParticle)
				drawCounter = 0;

            // The camera comes from the world's active camera on every update, so m_ActiveCam must
            // be set before the first Update.
            SetCamera(m_World.m_ActiveCam.m_ViewMatrix, m_World.m_ActiveCam.m_ProjMatrix);
		}


		/// <summary>
		/// Helper for checking when active particles have reached the end of
		/// their life. It moves old particles from the active area of the queue
		/// to the retired section.
		/// </summary>
		void RetireActiveParticles()
		{
            float particleDuration = (float)m_Settings.Duration.TotalSeconds;

			// Only the active region is scanned. It stops at the first particle that is too young,
			// because particles are queued in time order.
			while (firstActiveParticle != firstNewParticle)
			{
				// Is this particle old enough to retire?
                float particleAge = currentTime - particles[firstActiveParticle].Time;

				if (particleAge < particleDuration)
                    return; // since following particles must be younger than this
                
                // Time is reused to hold the draw count at retirement, which FreeRetiredParticles
                // compares against.
                particles[firstActiveParticle].Time = drawCounter;

				firstActiveParticle++;

				if (firstActiveParticle >= particles.Length)
					firstActiveParticle = 0;
			}
		}


		/// <summary>
		/// Helper for checking when retired particles have been kept around long
		/// enough that we can be sure the GPU is no longer using them. It moves
		/// old particles from the retired area of the queue to the free section.
		/// </summary>
		void FreeRetiredParticles()
		{
			while (firstRetiredParticle != firstActiveParticle)
			{
				// Has this particle been unused long enough that
				// the GPU is sure to be finished with it?
				int age = drawCounter - (int)particles[firstRetiredParticle].Time;

				// The GPU is never supposed to get more than 2 frames behind the CPU.
				// We add 1 to that, just to be safe in case of buggy drivers that
				// might bend the rules and let the GPU get further behind.
				if (age < 3)
					break;

				// Move the particle from the retired area to the free area.
				firstRetiredParticle++;

				if (firstRetiredParticle >= particles.Length)
					firstRetiredParticle = 0;
			}
		}


		/// <summary>
		/// Draws the particle system.
		/// </summary>
        public override void Draw(GameTime gameTime)
		{
            GraphicsDevice device = TWObject.GfxDevice;

            effectViewportHeightParameter.SetValue(device.Viewport.Height);
            effectTimeParameter.SetValue(currentTime);

            // Recreate the vertex buffer if it has been lost
			if (vertexBuffer.IsContentLost)
			{
                // A lost buffer is refilled from the whole array, not only the new range.
                vertexBuffer.SetData(particles);
			}

			// If there are any particles waiting in the newly added queue,
			// we'd better upload them to the GPU ready for drawing.
			if (firstNewParticle != firstFreeParticle)			
			{
                AddNewParticlesToVertexBuffer();
			}

            // Counted after the upload, which FreeRetiredParticles uses to age retired particles.
            drawCounter++;
		}

        void AddNewParticlesToVertexBuffer()
		{
			// Used as both vertex stride and byte-offset multiplier, so it must equal the byte
			// size of ParticleVertex. With it, particle 10 starts at byte 320.
			int stride = 32;

			// NoOverwrite is used because only slots in the new region are written, and no drawing
			// reads from them yet.
			if (firstNewParticle < firstFreeParticle)
			{
				// If the new particles are all in one consecutive range,
				// we can upload them all in a single call.
                vertexBuffer.SetData(firstNewParticle * stride, particles,
									 firstNewParticle, firstFreeParticle - firstNewParticle, 
									 stride, SetDataOptions.NoOverwrite);
			}
			else
			{
				// If the new particle range wraps past the end of the queue
				// back to the start, we must split them over two upload calls.
                vertexBuffer.SetData(firstNewParticle * stride, particles,
									 firstNewParticle, particles.Length - firstNewParticle, 
									 stride, SetDataOptions.NoOverwrite);

				// When firstFreeParticle is 0, the new range ends exactly at the array's end and
				// needs no second upload.
				if (firstFreeParticle > 0)
				{
                    vertexBuffer.SetData(0, particles,
										 0, firstFreeParticle, stride, 
										 SetDataOptions.NoOverwrite);
				}
			}

			// Move the particles we just uploaded from the new to the active queue.
			firstNewParticle = firstFreeParticle;
		}

		#endregion

		#region Public Methods


		/// <summary>
		/// Sets the camera view and projection matrices that will be used to draw our particles below!
		/// </summary>
		public void SetCamera(Matrix view, Matrix projection)
		{
			effectViewParameter.SetValue(view);
			effectProjectionParameter.SetValue(projection);
		}



        
        /// <summary>
        /// Adds a new particle to the system.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // Figure out where in the circular queue to allocate the new particle.
            int nextFreeParticle = firstFreeParticle + 1;

            // The queue is full when the next slot would reach firstRetiredParticle. That keeps
            // one slot empty, and the particle is dropped silently.
            if (nextFreeParticle >= particles.Length)
                nextFreeParticle = 0;

            // If there are no free particles, we just have to give up.
            if (nextFreeParticle == firstRetiredParticle)
                return;

            // Adjust the input velocity based on how fast the emitter is moving
            velocity *= m_Settings.EmitterVelocitySensitivity;

            // Add in some random amount of horizontal velocity
            float horizontalVelocity = MathHelper.Lerp(m_Settings.MinHorizontalVelocity, m_Settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());

            // A uniform angle in [0, 2π) with a speed between Min and Max spreads particles evenly
            // around the vertical axis.
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);

            // Add in some random amount of vertical velocity
            velocity.Y += MathHelper.Lerp(m_Settings.MinVerticalVelocity, m_Settings.MaxVerticalVelocity, (float)random.NextDouble());

            // Randomize the color, rotation, and size of the particle
            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));

            // Fill in the particle vertex structure.
            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = randomValues;
            // This start time lets the active region stay ordered by age.
            particles[firstFreeParticle].Time = currentTime;

            firstFreeParticle = nextFreeParticle;
        }

		#endregion
	}   
}
