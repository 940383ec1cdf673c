namespace TalneTix.GameFramework
{
    /// <summary>
    /// Which point of a text line its Position gives: the left end, the middle or the right end.
    /// </summary>
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
