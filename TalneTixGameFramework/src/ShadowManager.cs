namespace TalneTix.GameFramework.Graphics
{
    /// <summary>
    /// Shadow maps need shaders beyond MonoGame's built-in effects, which the renderer does not
    /// have: no shadow maps are drawn and the scene is lit without shadows.
    /// </summary>
    public class ShadowManager
    {
        public void DrawShadowMaps()
        {
        }
    }
}
