/*
 * Perspective camera that keeps its own position and a separate look-at object, and rebuilds a
 * view matrix from them on each Update. Init must run before drawing so the projection matrix
 * exists; it reads the viewport aspect ratio. The Move methods shift position and look-at
 * together, so the view direction is kept, while RotateLookAtRel turns the look-at point around
 * the camera. MoveTo starts an interpolation that Update advances one step per call. When a parent
 * object is set, both points are offset by the parent's position.
 */
using System;
using SybeVan.Xna.Descriptors;
using Microsoft.Xna.Framework;
using SybeVan.Xna.Descriptors.TW3D;

namespace SybeVan.Xna.TW3D.Cameras
{
    #region TWCamera
    public class TWCamera : TWRenderableObject
    {
        #region Variables
        public Matrix m_ViewMatrix;
        /// <summary>
        /// Position and look-at trackers are set together by MoveTo with the same step count, so
        /// Update checks only m_TmpPos.
        /// </summary>
        private TWMorphableVector3 m_TmpLookAtPos = new TWMorphableVector3();
        private TWMorphableVector3 m_TmpPos = new TWMorphableVector3();

        public Matrix m_ProjMatrix;
        /// <summary>
        /// Changed by RotateLookAtRel, which rotates it with the view direction.
        /// </summary>
        public Vector3 m_UpVect = Vector3.UnitY;

        public TWRenderableObject m_LookAt = new TWRenderableObject();
        #endregion

        #region Properties
        public Vector3 RightVect
        {
            // Example: looking along (0,0,-1) with up (0,1,0) gives right (1,0,0); the result is
            // unit length only when both inputs are perpendicular unit vectors.
            get { return Vector3.Cross(LookAtVect, m_UpVect); }
        }

        public Vector3 LookAtVect
        {
            get 
            { 
                Vector3 ret = m_LookAt.Position - this.Position;
                ret.Normalize();
                return ret; 
            }
        }
        #endregion

        #region Constructors
        public TWCamera()
        {
            Position = new Vector3(0, 0, 10);
        }

        public TWCamera(TWWorld p_World)
            : base(p_World)
        {
            // Only the first camera built for a world becomes its active camera; later ones do not
            // replace it.
            if(p_World != null && p_World.m_ActiveCam==null)
            {
                p_World.SetActiveCam(this);	
            }		
            Position = new Vector3(0, 0, 10);
        }
        #endregion

        public override bool Init()
        {
            // 45 degree field of view, near plane 1 and far plane 1,000,000; GfxDevice must be
            // available here.
            m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), GfxDevice.Viewport.AspectRatio, 1.0f, 1000000.0f);
            return true;
        }

        #region Abstract methods
        public override bool FromDescr(TWBaseDescriptor p_Descr)
        {
            // Only camera descriptors carry look-at data; any other descriptor goes straight to
            // the base.
            if (p_Descr as TWCameraDescr != null)
            {
                TWCameraDescr descr = p_Descr as TWCameraDescr;
                m_LookAt.FromDescr(descr.LookAt);
            }
            return base.FromDescr(p_Descr);
        }

        /// <summary>
        /// update the camera
        /// </summary>
        public override void Update(GameTime p_GT)
        {
            // Fresh trackers have current and end position both 0 and count as complete, so
            // nothing moves until MoveTo; after that each Update advances one step.
            if(!m_TmpPos.IsComplete)
            {
                m_TmpPos.IncPosition();
                Position = m_TmpPos.Value;
                m_TmpLookAtPos.IncPosition();
                m_LookAt.Position = m_TmpLookAtPos.Value;
            }
            if (ParentObject == null)
            {
                m_ViewMatrix = Matrix.CreateLookAt(Position, m_LookAt.Position, m_UpVect);
            }
            else
            {
                // Adding the parent's position to both points makes the camera follow the parent
                // while its stored positions stay local.
                m_ViewMatrix = Matrix.CreateLookAt(Position+ParentObject.Position, m_LookAt.Position + ParentObject.Position, m_UpVect);
            }
        }
        #endregion

        #region Methods
        public void MoveForward(float p_Value)
        {
            // Both points shift by the same vector, so the view direction and distance stay
            // unchanged.
            Vector3 dir = m_LookAt.Position-Position;
            dir.Normalize();
            dir *= p_Value;
            Position += dir;
            m_LookAt.Position += dir;
        }

        public void MoveSideward(float p_Value)
        {
            Vector3 dir = RightVect;
            dir *= p_Value;
            Position += dir;
            m_LookAt.Position += dir;
        }

        public void MoveUpward(float p_Value)
        {
            Vector3 dir = m_UpVect;
            dir *= p_Value;
            Position += dir;
            m_LookAt.Position += dir;
        }

        public void MoveRel(Vector3 p_Value)
        {
            // Z maps to forward, X to sideward and Y to upward.
            MoveForward(p_Value.Z);
            MoveSideward(p_Value.X);
            MoveUpward(p_Value.Y);
        }

        public void RotateLookAtRel(float p_DX, float p_DY, float p_DZ)
        {
            Vector3 dir = m_LookAt.Position - Position;
            float len = dir.Length();
            dir /= len;

            // Angles are radians: DZ rolls about the view axis, DY turns about the up vector, DX
            // tilts about the right vector.
            Quaternion q = Quaternion.CreateFromAxisAngle(dir, p_DZ);
            q *= Quaternion.CreateFromAxisAngle(m_UpVect, p_DY);
            q *= Quaternion.CreateFromAxisAngle(RightVect, p_DX);

            Matrix m = Matrix.CreateFromQuaternion(q);
            dir = Vector3.Transform(dir, m);
            // Restoring the original length keeps the look-at point at the same distance from the
            // camera.
            dir *= len;
            m_LookAt.Position = Position + dir;
            m_UpVect = Vector3.Transform(m_UpVect,m);
        }

        public void MoveTo(Vector3 p_DestPos, Vector3 p_DestLookAtPos, int p_Iter)
        {
            // Example: p_Iter 4 moves both points 25%, 50%, 75% and 100% of the way over the next
            // four Updates.
            m_TmpPos.SetRange(Position, p_DestPos, 0, p_Iter);
            m_TmpLookAtPos.SetRange(m_LookAt.Position, p_DestLookAtPos, 0, p_Iter);
        }

        #endregion
    }
    #endregion
}
