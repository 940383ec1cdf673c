/*
 * Writes a vector into a sprite's Size, in fractions of the screen, so (1, 1) fills it.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class SpriteSizeSetter : PropertySetter<SpriteComponent, Vector2>
    {
        public SpriteSizeSetter(SpriteComponent target)
            : base(target)
        {
        }

        public override void SetValue(Vector2 value)
        {
            m_Target.Size = value;
        }
    }
}
