namespace TalneTix.GameFramework
{
    /// <summary>
    /// Base of the drawn components. Added on its own to an object, it shows or hides that
    /// object's whole subtree.
    /// </summary>
    public class RenderableComponent : FrameworkComponent
    {
        public RenderableComponent()
        {
            Visible = true;
        }

        public bool Visible { get; set; }
    }
}
