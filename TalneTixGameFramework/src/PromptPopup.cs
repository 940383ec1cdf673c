/*
 * Builds a prompt whose dark panel, message and button hints fade together with one screen
 * component's transition position. Its input handler acts only once that transition has reached 1
 * and the popup is on top. The constructor builds the whole subtree inside the Popups root and
 * then detaches it, so the caller shows it later through the screen manager. The font setters
 * resize the texts with a graphics device captured during construction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A popup with a message and a line of button hints on a dark panel. Enter, Space or A call
    /// onConfirm; Escape or B call onCancel, if there is one. It starts off, out of the tree,
    /// until ScreenManager.TransitionPopupOn puts it on.
    /// </summary>
    public class PromptPopup : GameObject
    {
        public PromptPopup(ScreenManager screenManager, string message, Action onConfirm, Action onCancel, string buttonsText)
            : base("PromptPopup")
        {
            // The popup joins Popups first so that Game and the content manager used below can be
            // reached while building; Remove at the end takes it out again.
            screenManager.Popups.Add(this);
            m_OnConfirm = onConfirm;
            m_OnCancel = onCancel;
            // Kept for the font setters, which run while the popup is out of the tree.
            m_Graphics = Game.GraphicsDevice;

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = .2f;
            m_Screen.TransitionOffTime = .2f;
            m_Screen.OnTransitionChanged = Screen_TransitionChanged;
            AddComponent(m_Screen);
            AddComponent(new InputHandlerComponent(HandleInput));

            m_Panel = new ComponentWrapper<SpriteComponent>("Panel", this).Component;
            m_Panel.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            m_Panel.Position = new Vector2(.5f);
            m_Panel.Size = new Vector2(.6f, .3f);

            m_Message = new ComponentWrapper<TextComponent>("Message", this).Component;
            m_Message.Position = new Vector2(.5f, .41f);
            m_Message.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Message.TextBuilder.Append(message);

            m_Buttons = new ButtonText(this);
            m_Buttons.Position = new Vector2(.5f, .54f);
            m_Buttons.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Buttons.SetText(buttonsText);

            // Sets every alpha from position 0, so the popup is invisible until its transition
            // starts.
            Screen_TransitionChanged(0);
            Remove();
        }

        public SpriteFont Font
        {
            get { return m_Message.Font; }
            set
            {
                m_Message.Font = value;
                m_Message.SetNaturalSize(m_Graphics);
            }
        }

        public SpriteFont ButtonsFont
        {
            get { return m_Buttons.TextFont; }
            set
            {
                m_Buttons.TextFont = value;
                m_Buttons.TextSize = TextComponent.GetNaturalSize(value, m_Graphics);
            }
        }

        private void Screen_TransitionChanged(float transitionPosition)
        {
            // The panel peaks at .85 so it stays slightly see-through; at position .5 the panel is
            // at .425 while the texts are at .5.
            m_Panel.Alpha = transitionPosition * .85f;
            m_Message.Alpha = transitionPosition;
            m_Buttons.Alpha = transitionPosition;
        }

        private void HandleInput(InputContext inputContext)
        {
            // Keys are ignored during the fade in and while something else is on top, so a press
            // cannot confirm a popup that is still appearing.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1)
            {
                return;
            }
            // Confirm is checked first, so it wins when a confirm key and a cancel key are pressed
            // in the same frame.
            if (inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space) || inputContext.IsSinglePress(Buttons.A))
            {
                m_OnConfirm();
            }
            else if ((inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Buttons.B)) && m_OnCancel != null)
            {
                m_OnCancel();
            }
        }

        private ButtonText m_Buttons;
        private GraphicsDevice m_Graphics;
        private TextComponent m_Message;
        private Action m_OnCancel;
        private Action m_OnConfirm;
        private SpriteComponent m_Panel;
        private GameScreenComponent m_Screen;
    }
}
