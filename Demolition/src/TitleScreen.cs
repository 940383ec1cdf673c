/*
 * Runs the title screen. It registers itself with the screen manager, then builds the background,
 * title text, the start prompt, the main and options menus, and a reusable exit popup. The first
 * Enter, Space or A press claims the primary player, shows the main menu and asks for a storage
 * device. Once a device is chosen, saved settings are loaded into the sound bank and the options
 * items. Option changes write straight to GameStateComponent. Confirming exit saves and quits.
 * OnUpdate enables input only while this screen is on top and has transitioned fully on.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class TitleScreen : GameObject
    {
        #region Instance Fields

        /// <summary>
        /// Its transition state decides when input is enabled, and its transition changes drive the
        /// fade layer.
        /// </summary>
        private GameScreenComponent m_Screen;

        /// <summary>
        /// The start prompt is shown only until a primary player exists. The button hint below is
        /// shown only after one exists.
        /// </summary>
        private ButtonText m_StartText;
        private ButtonText m_MenuButtonText;

        private ListMenu m_MainMenu;
        private ListMenu m_OptionsMenu;
        /// <summary>
        /// Kept so that settings loaded after storage selection can be shown in the options menu.
        /// </summary>
        private SimpleBoolMenuItem m_AvatarItem;
        private SimpleFloatMenuItem m_VolumeItem;
        /// <summary>
        /// Created once and shown again for both the Exit item and Back on the main menu.
        /// </summary>
        private PromptPopup m_ExitPopup;

        private GameStateComponent m_GameState;

        #endregion

        #region Constructors

        public TitleScreen(ScreenManager screenManager) : base("TitleScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            // Transitioning on takes 0.75 and transitioning off takes 0.25.
            m_Screen.TransitionOnTime = .75f;
            m_Screen.TransitionOffTime = .25f;
            AddComponent(m_Screen);
            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            m_GameState = Nearest<GameStateComponent>();

            // Background

            ComponentWrapper<SpriteComponent> titleScreen =
                    new ComponentWrapper<SpriteComponent>("MenuBackground", this);
            titleScreen.Component.Position = new Vector2(.5f, .5f);
            titleScreen.Component.Size = new Vector2(1f, 1f);
            titleScreen.Component.Texture =
                    GetContentManager().Load<Texture2D>("Content/Textures/TitleScreen");

            // Text

            new ComponentWrapper<TextComponent>("TitleText", this)
            {
                Component =
                {
                    Position = new Vector2(.5f, .1f),
                    HorizontalAlignment = TextHorizontalAlignment.Center,
                    Size = .1f,
                    Font = GetContentManager().Load<SpriteFont>("Content/Fonts/TitleFont"),
                    Color = Color.White,
                    IsShadowed = true
                }
            }.Component.TextBuilder.Append("Apollo vs. Wall Street");
            
            m_StartText = new ButtonText(this);
            m_StartText.ButtonFontRelativeSize = 2f;
            m_StartText.Position = new Vector2(.5f, .5f);
            m_StartText.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StartText.IsShadowed = true;
            m_StartText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/MediumFont");
            // The text size is the font's natural size for this graphics device.
            m_StartText.TextSize = TextComponent.GetNaturalSize(m_StartText.TextFont, Game.GraphicsDevice);
            m_StartText.SetText("Press {A} To Start");

            // If a player was already chosen when the screen is built, the prompt is skipped and
            // the menu is shown at once further down.
            if (Game.PrimaryPlayer != null)
            {
                m_StartText.Visible = false;
            }

            m_MenuButtonText = new ButtonText(this);
            m_MenuButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/SmallFont");
            m_MenuButtonText.TextSize = TextComponent.GetNaturalSize(m_MenuButtonText.TextFont, Game.GraphicsDevice);
            m_MenuButtonText.ButtonFontRelativeSize = 2f;
            m_MenuButtonText.Position = new Vector2(.5f, .6f);
            m_MenuButtonText.HorizontalAlignment = m_StartText.HorizontalAlignment;
            m_MenuButtonText.IsShadowed = m_StartText.IsShadowed;
            m_MenuButtonText.SetText("{A} Select    {B} Back");

            if (Game.PrimaryPlayer == null)
            {
                m_MenuButtonText.Visible = false;
            }

            // Button Listeners

            m_MainMenu = new ListMenu(this);
            m_MainMenu.Position = new Vector2(.5f, .27f);
            SpriteFont buttonFont = GetContentManager().Load<SpriteFont>("Content/Fonts/MediumFont");
            float buttonFontSize = TextComponent.GetNaturalSize(buttonFont, Game.GraphicsDevice);
            // Items appear in the order they are created, and all four share one font and size.
            SimpleMenuItem item = new SimpleMenuItem(m_MainMenu, "Start / Continue", StartGame_Click);
            item.Font = buttonFont;
            item.FontSize = buttonFontSize;
            item = new SimpleMenuItem(m_MainMenu, "Options", Options_Click);
            item.Font = buttonFont;
            item.FontSize = buttonFontSize;
            item = new SimpleMenuItem(m_MainMenu, "Credits", Credits_Click);
            item.Font = buttonFont;
            item.FontSize = buttonFontSize;
            item = new SimpleMenuItem(m_MainMenu, "Exit", ExitGame_Click);
            item.Font = buttonFont;
            item.FontSize = buttonFontSize;
            // Called after all items are added, so the selection states cover the whole list.
            m_MainMenu.UpdateItemSelectedStates();
            m_MainMenu.OnItemChanged += Menu_ItemChanged;
            m_MainMenu.OnMenuBack += MainMenu_Back;
            // Hidden at first. It is shown here if a player already exists, or later by
            // HandleInput on the first press.
            m_MainMenu.Hide();
            if (Game.PrimaryPlayer != null)
            {
                m_MainMenu.TransitionOn();
            }

            m_OptionsMenu = new ListMenu(this);
            m_OptionsMenu.Position = new Vector2(.5f, .33f);
            // Options items use 0.8 times the main menu's font size. Since this changes the shared
            // local, it must come after the main menu items are set.
            buttonFontSize *= .8f;
            SimpleBoolMenuItem boolItem = new SimpleBoolMenuItem(m_OptionsMenu, "Use Xbox Avatar: ");
            boolItem.Font = buttonFont;
            boolItem.FontSize = buttonFontSize;
            boolItem.TrueLabel = "Yes";
            boolItem.FalseLabel = "No";
            // This reads the value held now. StorageDevice_Selected overwrites it once saved data
            // is loaded.
            boolItem.Value = m_GameState.UseAvatar;
            m_AvatarItem = boolItem;
            boolItem.OnChanged += (value) =>
            {
                m_GameState.UseAvatar = value;
                Nearest<SoundBankComponent>().Play("SelectBlip");
            };
            SimpleFloatMenuItem floatItem = new SimpleFloatMenuItem(m_OptionsMenu, "Sound Volume: ");
            floatItem.Font = buttonFont;
            floatItem.FontSize = buttonFontSize;
            floatItem.Value = m_GameState.SoundMasterVolume;
            m_VolumeItem = floatItem;
            // The new volume takes effect immediately, and a sample sound plays at the new level.
            floatItem.OnChanged += (value) =>
            {
                m_GameState.SoundMasterVolume = value;
                Nearest<SoundBankComponent>().MasterVolume = value;
                Nearest<SoundBankComponent>().Play("CrateExplosion");
            };
            m_OptionsMenu.UpdateItemSelectedStates();
            m_OptionsMenu.OnItemChanged += Menu_ItemChanged;
            m_OptionsMenu.OnMenuBack += OptionsMenu_Back;
            m_OptionsMenu.Hide();

            // Popups
            SpriteFont popupFont = GetContentManager().Load<SpriteFont>("Content/Fonts/DialogFont");
            m_ExitPopup = new PromptPopup(
                    Game.ScreenManager,
                    "Exit the game?",
                    ExitPopup_Confirm,
                    ExitPopup_Cancel,
                    "{A} Yes     {B} No");
            m_ExitPopup.Font = popupFont;
            m_ExitPopup.ButtonsFont = popupFont;
            // Keeps the popup's screen when it is taken off, since the same instance is shown
            // again on each exit request.
            m_ExitPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;

            // Since this is the top screen, pass along its transition changes as the
            // fade level
            m_Screen.OnTransitionChanged += screenManager.FadeLayer.OnTransitionChanged;
        }

        #endregion

        #region Event Handling Methods

        private void OnUpdate(GameTime gameTime)
        {
            // Input is off unless this screen is on top. When the state is not Off, input also
            // stays off until TransitionPosition reaches 1; for example, at 0.8 while
            // transitioning on it is still disabled. When the state is Off, input is disabled
            // below 0.5.
            if (!m_Screen.IsOnTop ||
                ((m_Screen.TransitionState == ScreenTransitionState.Off) &&
                 (m_Screen.TransitionPosition < .5f)) ||
                ((m_Screen.TransitionState != ScreenTransitionState.Off) &&
                 (m_Screen.TransitionPosition < 1)))
            {
                Find<InputHandlerComponent>().IsActive = false;
            }
            else
            {
                Find<InputHandlerComponent>().IsActive = true;
            }
        }

        private void HandleInput(InputContext inputContext)
        {
            if (inputContext.IsSinglePress(Keys.Enter) ||
                inputContext.IsSinglePress(Keys.Space) ||
                inputContext.IsSinglePress(Buttons.A))
            {
                // Only the first press claims a player. After that, the menus handle the buttons.
                if (Game.PrimaryPlayer == null)
                {
                    // When no pressing pad is returned, player one is used instead.
                    Game.PrimaryPlayer = inputContext.WhosPressing(Buttons.A);
                    if (Game.PrimaryPlayer == null)
                    {
                        Game.PrimaryPlayer = PlayerIndex.One;
                    }
                    m_MenuButtonText.Visible = true;
                    m_StartText.Visible = false;
                    m_MainMenu.TransitionOn();

                    // Settings are loaded only after a device is chosen, through the callback.
                    Game.StorageManager.SelectDeviceThenCall(StorageDevice_Selected);
                }
            }
        }

        private void StorageDevice_Selected()
        {
            // Must run before the reads below, so they see the loaded values rather than the
            // defaults.
            m_GameState.LoadData();
            // The loaded options take effect and show in the options menu.
            Nearest<SoundBankComponent>().MasterVolume = m_GameState.SoundMasterVolume;
            m_AvatarItem.Value = m_GameState.UseAvatar;
            m_VolumeItem.Value = m_GameState.SoundMasterVolume;
        }

        private void StartGame_Click()
        {
            Game.ScreenManager.TransitionTo(new LevelSelectScreen(Game.ScreenManager, false));
        }

        private void Options_Click()
        {
            Nearest<SoundBankComponent>().Play("SelectBlip");
            m_MainMenu.TransitionOff();
            // The options menu opens on its first item every time.
            m_OptionsMenu.SelectFirstItem();
            m_OptionsMenu.TransitionOn();
        }

        private void Credits_Click()
        {
            Game.ScreenManager.TransitionTo(new CreditsScreen(Game.ScreenManager));
        }

        private void Purchase_Click()
        {
        }

        private void ExitGame_Click()
        {
            Game.ScreenManager.TransitionPopupOn(m_ExitPopup);
        }

        /// <summary>
        /// Backing out of the main menu asks to exit instead of leaving the screen.
        /// </summary>
        private void MainMenu_Back()
        {
            Game.ScreenManager.TransitionPopupOn(m_ExitPopup);
        }

        private void Menu_ItemChanged()
        {
            Nearest<SoundBankComponent>().Play("SelectBlip");
        }

        private void OptionsMenu_Back()
        {
            m_OptionsMenu.TransitionOff();
            m_MainMenu.TransitionOn();
        }

        private void ExitPopup_Confirm()
        {
            // Settings are saved before the game exits, so any option changes persist.
            m_GameState.SaveData();
            Game.Exit();
        }

        private void ExitPopup_Cancel()
        {
            // Cancelling removes only the popup, leaving the title screen and its menus as they
            // were.
            Game.ScreenManager.TransitionPopupOff(m_ExitPopup);
        }

        #endregion
    }
}
