/*
 * Camera driven by a TWController. Each Update reads the controller deltas, moves the camera,
 * turns its look-at point and then lets TWCamera rebuild the view matrix. The controller defaults
 * to mouse and can be chosen by constructor or by the descriptor's ctype parameter.
 */
using System;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.TW3D.Cameras
{
    #region FreeCam
    public class TWFreeCam : TWCamera
    {
        #region Variables
        protected TWController m_Controller;
        #endregion

        #region Constructor
        public TWFreeCam()
        {
            m_Controller = new TWController(TWControllerType.Mouse);
        }

        public TWFreeCam(TWWorld p_World, TWControllerType p_CType)
            : base(p_World)
        {
            m_Controller = new TWController(p_CType);
        }

        #endregion

        #region Abstract methods
        public override bool FromDescr(Descriptors.TWBaseDescriptor p_Descr)
        {
            if (p_Descr.HasParam("ctype"))
            {
                try
                {
                    // The ctype value is matched ignoring case; an unknown value is logged and the
                    // existing controller stays.
                    TWControllerType cType = (TWControllerType)Enum.Parse(typeof(TWControllerType), p_Descr.GetParam("ctype", ""), true);
                    m_Controller = new TWController(cType);
                }
                catch (Exception)
                {
                    TWObject.Logs.TraceError("Could not instanciate the controller type associated with the freecam");
                }
            }
            return base.FromDescr(p_Descr);
        }

        public override void Update(GameTime p_GT)
        {
            m_Controller.Update();
            // DX moves sideward and DY forward, because MoveRel maps X to sideward and Z to
            // forward.
            MoveRel(new Vector3(m_Controller.DX,0,m_Controller.DY));
            // Deltas are divided by 50 before use as radians; the sign of the horizontal delta is
            // flipped.
            RotateLookAtRel(m_Controller.DAltY / 50.0f, -m_Controller.DAltX / 50.0f, 0.0f);
            // Resets up to world +Y after the rotation tilted it.
            m_UpVect = Vector3.UnitY;
            base.Update(p_GT);
        }
        #endregion
    }
    #endregion

}
