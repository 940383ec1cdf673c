/*
 * Writes a float into a sprite's Alpha, which SpriteComponent.Draw multiplies into the white tint.
 */
namespace TalneTix.GameFramework
{
    public class SpriteAlphaSetter : PropertySetter<SpriteComponent, float>
    {
        public SpriteAlphaSetter(SpriteComponent target)
            : base(target)
        {
        }

        public override void SetValue(float value)
        {
            m_Target.Alpha = value;
        }
    }
}
