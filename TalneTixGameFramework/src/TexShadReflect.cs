namespace TalneTix.GameFramework
{
    /// <summary>
    /// A textured, shadowed and reflective material.
    /// </summary>
    public class TexShadReflect : Material
    {
    }
}
