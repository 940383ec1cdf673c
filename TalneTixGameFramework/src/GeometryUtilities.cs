/*
 * Holds a shared float tolerance of one ten-thousandth.
 */
namespace TalneTix.GameFramework
{
    public static class GeometryUtilities
    {
        public const float EPSILON = 0.0001f;
    }
}
