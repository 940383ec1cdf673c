using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A black sheet over the whole screen whose opacity follows a screen's transition: black at
    /// position 0, clear at 1.
    /// </summary>
    public class FadeLayer : GameObject
    {
        public FadeLayer(GameObject parent)
            : base("FadeLayer", parent)
        {
            m_Sprite = new SpriteComponent();
            m_Sprite.Position = new Vector2(.5f);
            m_Sprite.Size = Vector2.One;
            m_Sprite.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            AddComponent(m_Sprite);
        }

        /// <summary>
        /// Screens hand this to their GameScreenComponent.OnTransitionChanged.
        /// </summary>
        public void OnTransitionChanged(float transitionPosition)
        {
            m_Sprite.Alpha = 1 - transitionPosition;
        }

        private SpriteComponent m_Sprite;
    }
}
