/*
 * Scene container that holds objects, lights, sub-worlds and an active camera, and passes each
 * frame phase down to them. FromDescr fills it by creating objects by class name through
 * reflection; Add and Remove change the lists by hand. Init and Update visit the camera first; all
 * phases then visit sub-worlds, objects and lights. Sub-worlds share the parent's camera and
 * render type, and only a top-level world in Default render type clears the screen. With
 * RenderToTexture on, Draw renders into an off-screen target and exposes it as TargetTexture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SybeVan.Xna.TW3D.Cameras;
using SybeVan.Xna.TW3D.Lights;
using SybeVan.Xna.TW3D;
using SybeVan.Xna.Descriptors.TW3D;
using System.Reflection;
using Microsoft.Xna.Framework.Content;
using SybeVan.Xna.TW3D.Particles;
using TWLight = SybeVan.Xna.TW3D.Lights.TWLight;



namespace SybeVan.Xna
{
    #region World class
    public class TWWorld : TWRenderableObject
    {
        #region Variables

        /// <summary>
        /// Non-light objects; Draw only draws those whose ShouldDraw accepts the current render
        /// type.
        /// </summary>
        protected List<TWRenderableObject> m_Objects = new List<TWRenderableObject>();
        protected List<TWLight> m_Lights = new List<TWLight>();
        protected List<TWWorld> m_SubWorlds = new List<TWWorld>();

        public Vector3 m_Center = Vector3.Zero;

        
        /// <summary>
        /// Clear color, used only when this world is top-level.
        /// </summary>
        public Color m_BGColor = Color.Blue;

        public TWCamera m_ActiveCam;
        /// <summary>
        /// Set by the parent world before each sub-world draw; only Default leads to a screen
        /// clear.
        /// </summary>
        internal RenderType m_RenderType;

        private RenderTarget2D m_RenderTarget = null;
        public Texture2D TargetTexture = null;
        

        #endregion

        #region Properties
        public List<TWLight> Lights
        {
            get { return m_Lights; }
        }
        #endregion

        #region FromDescr method

        public bool FromDescr(TWWorldDescr p_Descr)
        {
            // Returns true in every case; entries whose class cannot be created or whose FromDescr
            // fails are skipped without a log entry.
            bool ret = true;
            foreach (TWModelDescr descr in p_Descr.Models.Values)
            {
                // The hard cast requires ClassName to name a TWModel type; another renderable type
                // throws InvalidCastException.
                TWModel newObj = (TWModel)CreateObject(descr.ClassName);
                if (newObj != null && newObj.FromDescr(descr))
                {
                    m_Objects.Add(newObj);
                }
            }
        
            foreach (TWLightDescr descr in p_Descr.Lights.Values)
            {
                TWLight newObj = (TWLight)CreateObject(descr.ClassName);
                if (newObj != null && newObj.FromDescr(descr))
                {
                    m_Lights.Add(newObj);
                }
            }
        
            // Each camera that loads replaces m_ActiveCam, so the last one enumerated wins; unlike
            // SetActiveCam, this does not update sub-worlds.
            foreach (TWCameraDescr descr in p_Descr.Cameras.Values)
            {
                TWCamera newObj = (TWCamera)CreateObject(descr.ClassName);
                if (newObj != null && newObj.FromDescr(descr))
                {
                    m_ActiveCam = newObj;
                }
            }
            return ret;            
        }
        #endregion

        #region RenderTarget properties
        private TWRenderableObject CreateObject(string p_Type)
        {
            TWRenderableObject obj = null;
            // The type name must include its namespace and is looked up only in the executing
            // assembly with a parameterless constructor, ignoring case; an unknown name gives
            // null, and so does a type that is not a TWRenderableObject.
            obj = Assembly.GetExecutingAssembly().CreateInstance(p_Type,true) as TWRenderableObject;
            if (obj != null)
            {
                // The owner is set before FromDescr runs on the new object.
                obj.m_World = this;
            }            
            return obj;
        }
        public bool RenderToTexture
        {
            get { return (m_RenderTarget != null); }
            set
            {
                if (value)
                {
                    PresentationParameters pp = GfxDevice.PresentationParameters;
                    // Size and formats are copied from the back buffer at the time this is set.
                    m_RenderTarget = new RenderTarget2D(GfxDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat);
                }
                else
                {
                    m_RenderTarget = null;
                }
            }
        }
        #endregion       

        #region Methods
        public virtual void Clear()
        {
            // Only objects are cleared; lights, sub-worlds and the camera stay.
            m_Objects.Clear();
        }

        public virtual void Add(TWRenderableObject p_Object)
        {
            // Lights go to the light list, which Draw does not filter by render type.
            if (p_Object is TWLight)
            {
                m_Lights.Add((TWLight)p_Object);
            }
            else
            {
                m_Objects.Add(p_Object);
            }
            // An object that already has an owner keeps it.
            if (p_Object.m_World == null)
            {
                p_Object.m_World = this;
            }
        }

        public virtual void Add(TWWorld p_Object)
        {
            if (m_ActiveCam != null)
            {
                // A sub-world takes the parent's camera if there is one; otherwise the parent
                // adopts the sub-world's camera.
                p_Object.m_ActiveCam = m_ActiveCam;
            }
            else
            {
                m_ActiveCam = p_Object.m_ActiveCam;
            }
            m_SubWorlds.Add(p_Object);
            // The parent world is what keeps a sub-world from clearing the screen.
            p_Object.m_World = this;
        }

        public virtual void Remove(TWRenderableObject p_Object)
        {
            // Removes from both lists, so the caller need not know which one holds the object;
            // List.Remove returns false where it is absent.
            m_Objects.Remove(p_Object);
            // A light was added to the light list.
            m_Lights.Remove(p_Object as TWLight);
        }

        public virtual void Remove(TWWorld p_Object)
        {
            // The removed sub-world keeps its m_World and camera.
            m_SubWorlds.Remove(p_Object);
        }
        #endregion

        #region Core Methods
        public override bool Init()
        {
            if (m_ActiveCam != null)
            {
                // The camera initializes first so its projection is ready.
                m_ActiveCam.Init();
            }
            foreach (TWWorld world in m_SubWorlds)
            {
                world.Init();
            }
            foreach (TWRenderableObject obj in m_Objects)
            {
                obj.Init();
            }
            foreach (TWLight light in m_Lights)
            {
                light.Init();
            }
            return true;
        }
        public override void Update(GameTime p_GT)
        {
            // The camera updates before the objects, so its view matrix for this frame is built
            // first.
            if (m_ActiveCam != null)
            {
                m_ActiveCam.Update(p_GT);
            }
            foreach (TWWorld world in m_SubWorlds)
            {
                world.Update(p_GT);
            }
            foreach (TWRenderableObject obj in m_Objects)
            {
                obj.Update(p_GT);
            }
            foreach (TWLight light in m_Lights)
            {
                light.Update(p_GT);
            }
        }

        /// <summary>
        /// The camera has no PreDraw step here.
        /// </summary>
        public override void PreDraw(GameTime p_GT)
        {
            foreach (TWWorld world in m_SubWorlds)
            {
                world.PreDraw(p_GT);
            }
            foreach (TWRenderableObject obj in m_Objects)
            {
                obj.PreDraw(p_GT);
            }
            foreach (TWRenderableObject obj in m_Lights)
            {
                obj.PreDraw(p_GT);
            }
        }

        public override void Draw(GameTime p_GT)
        {
            RenderTargetBinding[] curTarget = null;
            if (m_RenderTarget != null)
            {
                // The current bindings are saved so they can be restored after drawing into the
                // texture.
                curTarget = GfxDevice.GetRenderTargets();
                GfxDevice.SetRenderTarget(m_RenderTarget);
            }

            if (m_World == null && m_RenderType == RenderType.Default)
            {
                // The target is cleared to m_BGColor, depth to 1.0 and stencil to 0.
                GfxDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_BGColor, 1.0f, 0);
            }
            foreach (TWWorld world in m_SubWorlds)
            {
                // Each sub-world is given this world's render type right before it draws.
                world.m_RenderType = m_RenderType;
                world.Draw(p_GT);
            }

            foreach (TWRenderableObject obj in m_Objects)
            {
                if (obj.ShouldDraw(m_RenderType))
                {
                    obj.Draw(p_GT);
                }
            }

            foreach (TWRenderableObject obj in m_Lights)
            {
                obj.Draw(p_GT);
            }

            if (m_RenderTarget != null)
            {
                GfxDevice.SetRenderTargets(curTarget);
                // RenderTarget2D is a Texture2D, so TargetTexture is the target itself; it stays
                // null until the first Draw with RenderToTexture on.
                TargetTexture = m_RenderTarget;
            }
        }

        public void SetActiveCam(TWCamera p_Cam)
        {
            // Only direct sub-worlds get the new camera; their own sub-worlds are not changed.
            foreach (TWWorld world in m_SubWorlds)
            {
                world.m_ActiveCam = p_Cam;
            }
            m_ActiveCam = p_Cam;
        }
        #endregion
    }
    #endregion
}
