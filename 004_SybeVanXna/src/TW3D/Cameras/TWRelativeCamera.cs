using Microsoft.Xna.Framework;

namespace SybeVan.Xna.TW3D.Cameras
{
    public class TWRelativeCamera : TWCamera
    {
        public TWModel TargetObject;

        /// <summary>
        /// Registers with the world just as TWCamera does.
        /// </summary>
        public TWRelativeCamera(TWWorld p_World)
            : base(p_World)
        {
        }

        /// <summary>
        /// The camera is placed relative to its target, as TWCamera places itself relative to its
        /// parent.
        /// </summary>
        public override void Update(GameTime p_GT)
        {
            ParentObject = TargetObject;
            base.Update(p_GT);
        }
    }
}
