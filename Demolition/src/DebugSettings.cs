/*
 * Global on/off flags held in public static fields, so any code may change them while running;
 * every one starts false.
 */
namespace Demolition
{
    /// <summary>
    /// Development switches, at their release values.
    /// </summary>
    public static class DebugSettings
    {
        public static bool AllowReload = false;
        public static bool DisableHdr = false;
        public static bool ForceAvatar = false;
        public static bool GrabberEnabled = false;
        public static bool LogCameraPosition = false;
        public static bool MouseDisabled = false;
    }
}
