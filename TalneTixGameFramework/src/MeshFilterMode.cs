namespace TalneTix.GameFramework
{
    public enum MeshFilterMode
    {
        /// <summary>
        /// Only the meshes named in the filter are drawn.
        /// </summary>
        Exclusive
    }
}
