/*
 * Shows the list of floors for choosing a level and passes the chosen floor to a room-selection
 * popup. The constructor registers the screen, builds one menu item per floor and prepares two
 * popups that are reused instead of rebuilt: a notice for locked floors and the room picker.
 * Choosing an unlocked floor, or passing jumpToRoom, hides the floor menu and opens the room
 * picker. Backing out of the picker brings the floor menu back. Input is switched on each update
 * only while this screen is on top and far enough into its transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    public class LevelSelectScreen :
        GameObject
    {
        GameStateComponent m_GameState;
        LevelManagerComponent m_LevelManager;
        ListMenu m_FloorsMenu;
        ButtonText m_HintText;
        PromptPopup m_FloorLockedPopup;
        RoomSelectPopup m_RoomSelectPopup;
        GameScreenComponent m_Screen;

        public LevelSelectScreen(ScreenManager screenManager, bool jumpToRoom)
            : base("LevelSelectScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.25f;
            m_Screen.TransitionOffTime = 0.25f;
            m_Screen.OnTransitionChanged = Game.ScreenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            m_LevelManager = Nearest<LevelManagerComponent>();
            m_GameState = Nearest<GameStateComponent>();

            var backgroundComponent = new ComponentWrapper<SpriteComponent>("MenuBackground", this);
            backgroundComponent.Component.Position = new Vector2(0.5f, 0.5f);
            backgroundComponent.Component.Size = new Vector2(1, 1);
            backgroundComponent.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/LevelSelectBackground");

            m_HintText = new ButtonText(this);
            m_HintText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/SmallFont");
            m_HintText.SetNaturalSize();
            m_HintText.Position = new Vector2(0.5f, 0.8f);
            m_HintText.SetText("{A} Select      {B} Back");

            m_FloorsMenu = new ListMenu(this);
            m_FloorsMenu.Position = new Vector2(0.5f, 0.25f);
            // Floors run from BottomFloor to TopFloor inclusive, and a floor is marked locked when
            // it is above HighestUnlockedFloor.
            for (int i = m_LevelManager.BottomFloor; i <= m_LevelManager.TopFloor; i++)
            {
                var menuItem = new FloorMenuItem(m_FloorsMenu);
                menuItem.Label = StringUtilities.GetOrdinal(i) + " Floor";
                menuItem.LevelIsLocked = i > m_GameState.HighestUnlockedFloor;
                menuItem.Floor = i;
                menuItem.OnFloorClick = Floor_Click;
            }
            // The selected index is the floor number minus 1, so current floor 3 selects index 2,
            // the third item. This matches the floors when the list starts at floor 1.
            m_FloorsMenu.SelectedIndex = m_LevelManager.CurrentFloor - 1;
            m_FloorsMenu.UpdateItemSelectedStates();
            m_FloorsMenu.OnItemChanged = Menu_ItemChanged;
            m_FloorsMenu.OnMenuBack = MainMenu_Back;
            m_FloorsMenu.TransitionOn();

            var font = GetContentManager().Load<SpriteFont>("Content/Fonts/DialogFont");
            m_FloorLockedPopup = new PromptPopup(Game.ScreenManager, "Beat earlier floors to unlock this one.",
                () => { Game.ScreenManager.TransitionPopupOff(m_FloorLockedPopup); }, null,
                "{A} OK");
            m_FloorLockedPopup.Font = font;
            m_FloorLockedPopup.ButtonsFont = font;
            // Kept when it is transitioned off, so the same popup can be shown again on every
            // click of a locked floor.
            m_FloorLockedPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;

            m_RoomSelectPopup = new RoomSelectPopup(Game.ScreenManager)
            {
                OnBack = () =>
                {
                    Game.ScreenManager.TransitionPopupOff(m_RoomSelectPopup);
                    // Hides the picker and brings the floor menu back, reversing what ShowFloor
                    // did.
                    m_FloorsMenu.TransitionOn();
                }
            };
            // Closed straight away, so the room picker starts hidden until ShowFloor opens it.
            Game.ScreenManager.TransitionPopupOff(m_RoomSelectPopup);

            if (jumpToRoom)
            {
                ShowFloor(m_LevelManager.CurrentFloor);
            }
        }

        private void Floor_Click(int floorNumber)
        {
            // A locked floor only shows the notice, with no select sound and no room picker.
            if (floorNumber > m_GameState.HighestUnlockedFloor)
            {
                Game.ScreenManager.TransitionPopupOn(m_FloorLockedPopup);
                return;
            }

            Nearest<SoundBankComponent>().Play("SelectBlip");
            ShowFloor(floorNumber);
        }

        private void MainMenu_Back()
        {
            Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
        }

        private void Menu_ItemChanged()
        {
            Nearest<SoundBankComponent>().Play("SelectBlip");
        }

        private void OnUpdate(GameTime gameTime)
        {
            // The input handler is set every frame: off while another screen is above this one or
            // TransitionPosition is below 0.5, on otherwise.
            if (!m_Screen.IsOnTop)
            {
                Find<InputHandlerComponent>().IsActive = false;
                return;
            }

            if (m_Screen.TransitionPosition < 0.5f)
            {
                Find<InputHandlerComponent>().IsActive = false;
                return;
            }

            Find<InputHandlerComponent>().IsActive = true;
        }

        /*******************************************************************/
        // HandleInput
        /*******************************************************************/
        private void HandleInput(InputContext inputContext)
        {
        }

        private void ShowFloor(int floorNumber)
        {
            m_FloorsMenu.TransitionOff();
            // The floor is set before the popup is shown, so the picker opens on the chosen floor.
            m_RoomSelectPopup.CurrentFloor = floorNumber;
            Game.ScreenManager.TransitionPopupOn(m_RoomSelectPopup);
        }
    }
}
