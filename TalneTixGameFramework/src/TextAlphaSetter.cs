/*
 * Writes a float into a text's Alpha, which scales its colour and shadow when drawn.
 */
namespace TalneTix.GameFramework
{
    public class TextAlphaSetter : PropertySetter<TextComponent, float>
    {
        public TextAlphaSetter(TextComponent target)
            : base(target)
        {
        }

        public override void SetValue(float value)
        {
            m_Target.Alpha = value;
        }
    }
}
