namespace TalneTix.GameFramework
{
    /// <summary>
    /// Which way a screen or popup is moving: on towards position 1, off towards 0.
    /// </summary>
    public enum ScreenTransitionState
    {
        On,
        Off
    }
}
