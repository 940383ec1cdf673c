/*
 * Shows the stage select menu: a title, a subtitle, a money readout and a list of levels taken
 * from the level manager, with a marker on the selected level and the top profit where one is
 * recorded. Up and down move the selection, keep the level manager's current level in step with
 * it, redraw the list and play a blip. Confirm opens a description popup for the selected level;
 * back goes to the title screen. The selection starts at the manager's current level, which is set
 * to the first level if none is set yet.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace Demolition
{
    public class StageSelectScreen : GameObject
    {
        GameStateComponent m_GameState;
        LevelManagerComponent m_LevelManager;
        ComponentWrapper<TextComponent> m_MenuText;
        GameScreenComponent m_Screen;
        int m_SelectedLevelIndex;

        public StageSelectScreen(ScreenManager screenManager) :
            base("StageSelectScreen")
        {
            // Registers itself under the screen manager's screens root before any Nearest
            // lookups, so those lookups can resolve through that parent chain.
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.25f;
            m_Screen.TransitionOffTime = 0.25f;
            Components.Add(m_Screen);

            var inputHandler = new InputHandlerComponent();
            inputHandler.HandleInput = HandleInput;
            Components.Add(inputHandler);

            var updater = new UpdateableComponent();
            updater.OnUpdate = OnUpdate;
            Components.Add(updater);

            m_LevelManager = Nearest<LevelManagerComponent>();
            m_GameState = Nearest<GameStateComponent>();

            // Makes sure CurrentLevel exists before its Index is read below.
            if (m_LevelManager.CurrentLevel == null)
                m_LevelManager.SetCurrentLevel(0);
            // Returning to this screen therefore highlights whichever level is current.
            m_SelectedLevelIndex = m_LevelManager.CurrentLevel.Index;

            // ShowMoneySpent defaults to false, so only the player's money is shown here.
            new MoneyDisplay(this);

            // Title Text
            var text = new ComponentWrapper<TextComponent>("TitleText", this);
            text.Component.Position = new Vector2(0.5f, 0.1f);
            text.Component.HorizontalAlignment = TextHorizontalAlignment.Center;
            text.Component.Size = 0.100f;
            text.Component.Font = GetContentManager().Load<SpriteFont>(
                  "GameFrameworkContent/Fonts/DebugFont");
            text.Component.Color = Color.Black;
            text.Component.TextBuilder.Append("Demolition");

            var subTitleText = new ComponentWrapper<TextComponent>("SubTitleText", this);
            subTitleText.Component.Position = new Vector2(0.5f, 0.2f);
            subTitleText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;
            subTitleText.Component.Size = 0.03f;
            subTitleText.Component.Font = GetContentManager().Load<SpriteFont>(
                  "GameFrameworkContent/Fonts/DebugFont");
            subTitleText.Component.Color = Color.Black;
            subTitleText.Component.TextBuilder.Append("Ghetto Prototype: Stage Select");

            // The first call also creates the menu text component.
            RefreshLevelMenu();

            // The fade layer's handler now receives this screen's transition changes.
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }

        void OnUpdate(GameTime gameTime)
        {

        }

        void HandleInput(InputContext inputContext)
        {
            // Input is ignored until the screen is on top and has fully transitioned on (position
            // 1.0), so presses during the 0.25 s fade do nothing.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f)
                return;

            // Moving down stops at the last level. Example: with 3 levels at index 2, 3 < 3 fails,
            // so the selection, the current level and the sound all stay unchanged.
            if (inputContext.IsSinglePress(Buttons.DPadDown) ||
                inputContext.IsSinglePress(Buttons.LeftThumbstickDown) ||
                inputContext.IsSinglePress(Keys.Down))
            {
                if (m_SelectedLevelIndex + 1 < m_LevelManager.Levels.Count)
                {
                    m_SelectedLevelIndex++;
                    m_LevelManager.SetCurrentLevel(m_SelectedLevelIndex);
                    RefreshLevelMenu();

                    Nearest<SoundBankComponent>().Play("SelectBlip");
                }
            }

            // Moving up stops at index 0, in the same way.
            if (inputContext.IsSinglePress(Buttons.DPadUp) ||
                inputContext.IsSinglePress(Buttons.LeftThumbstickUp) ||
                inputContext.IsSinglePress(Keys.Up))
            {
                if (m_SelectedLevelIndex - 1 >= 0)
                {
                    m_SelectedLevelIndex--;
                    m_LevelManager.SetCurrentLevel(m_SelectedLevelIndex);
                    RefreshLevelMenu();

                    Nearest<SoundBankComponent>().Play("SelectBlip");
                }
            }

            // The popup gets the level at the selected index, which the checks above keep within
            // Levels.
            if (inputContext.IsSinglePress(Buttons.A) ||
                inputContext.IsSinglePress(Keys.Enter) ||
                inputContext.IsSinglePress(Keys.Space))
            {
                var descriptionPopup = new StageDescriptionPopup(Game.ScreenManager);
                descriptionPopup.SetLevel(m_LevelManager.Levels[m_SelectedLevelIndex]);
                Game.ScreenManager.TransitionPopupOn(descriptionPopup);
            }

            if (inputContext.IsSinglePress(Buttons.B) ||
                inputContext.IsSinglePress(Buttons.Back) ||
                inputContext.IsSinglePress(Keys.Escape))
            {
                // This screen is removed once it has transitioned off, so returning to the title
                // leaves nothing of it behind.
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
            }
        }

        /// <summary>
        /// Rebuilds the whole list on each call: each row is a marker or blank padding, the level
        /// title, an optional top profit and a newline.
        /// </summary>
        void RefreshLevelMenu()
        {
            // Created lazily, so later calls only rewrite the text.
            if (m_MenuText == null)
            {
                m_MenuText = new ComponentWrapper<TextComponent>("MenuText", this);
                m_MenuText.Component.Color = Color.Black;
                m_MenuText.Component.Font = GetContentManager().Load<SpriteFont>(
                      "GameFrameworkContent/Fonts/DebugFont");
                m_MenuText.Component.HorizontalAlignment = TextHorizontalAlignment.Left;
                m_MenuText.Component.Position = new Vector2(0.3f, 0.3f);
                m_MenuText.Component.Size = 0.04f;
            }

            // Clears the previous list before the rows are appended again.
            m_MenuText.Component.TextBuilder.Length = 0;

            for (int l = 0; l < m_LevelManager.Levels.Count; ++l)
            {
                if (l == m_SelectedLevelIndex)
                    m_MenuText.Component.TextBuilder.Append(">     ");
                else
                    m_MenuText.Component.TextBuilder.Append("       ");
                
                m_MenuText.Component.TextBuilder.Append(m_LevelManager.Levels[l].Title);

                // 0 marks a level with no recorded score, so no "Top Profit" is shown;
                // for a score of 12345 the row reads "Top Profit: $12,345". HighScores has one
                // entry per level.
                if (m_LevelManager.HighScores[l] != 0)
                    m_MenuText.Component.TextBuilder.Append("          Top Profit: $" + m_LevelManager.HighScores[l].ToString("n0"));

                m_MenuText.Component.TextBuilder.Append("\n");
            }
        }
    }
}
