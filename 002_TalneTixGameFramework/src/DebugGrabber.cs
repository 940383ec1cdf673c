namespace TalneTix.GameFramework
{
    /// <summary>
    /// Picks the body under the crosshair with the mouse and holds it in front of the camera.
    /// </summary>
    public class DebugGrabber : GameObject
    {
        public DebugGrabber(GameObject parent)
            : base("DebugGrabber", parent)
        {
        }
    }
}
