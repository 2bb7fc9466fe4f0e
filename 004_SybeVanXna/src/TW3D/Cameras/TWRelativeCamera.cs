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
    }
}
