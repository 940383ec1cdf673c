/*
 * Walks the menu screens through their routes on the shared game: logo to story or title, and the
 * title menu to options, credits, the exit prompt and level selection, then floors to the room
 * grid. Every test begins with Start, which clears popups, resets GameStateComponent's unlock and
 * option fields, sets the primary player and waits out the new screen's transition. Key presses
 * and frame steps then go through GameHost.Instance, and TopScreen, TopPopup and MenuItems read
 * the resulting screen stack. Menu positions are reached by counting Down or Right presses from
 * the first item, so the order of presses matters.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Demolition.Tests
{
    /// <summary>
    /// The screens' jobs, driven through the real game with made key presses. Each test starts
    /// from a fresh screen with no popups and the first floor's first room as the only unlock.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public void LogoMovesOnToTheTitleAfterASecond()
        {
            Start(manager => new LogoScreen(manager));

            // After 50 frames the logo must still be up, and by 70 it must have given way,
            // bracketing the one-second hand-off.
            GameHost.Instance.Frames(50);
            Assert.IsType<LogoScreen>(TopScreen());
            GameHost.Instance.Frames(20);
            Assert.IsType<TitleScreen>(TopScreen());
        }

        [Fact]
        public void KeyOnTheLogoOpensTheStory()
        {
            Start(manager => new LogoScreen(manager));

            GameHost.Instance.Press(Keys.Enter);
            Assert.IsType<StoryScreen>(TopScreen());
        }

        [Fact]
        public void StoryStepsThroughItsDialogsAndSkipReturnsToTheTitle()
        {
            GameObject story = Start(manager => new StoryScreen(manager));
            GameObject dialogs = story.Children.First(child => child.Name == "DialogBase");

            GameHost.Instance.Frames(60);
            // The dialogs are sprites on DialogBase in order; after 60 frames the first is fully
            // shown, and each Enter hides the current one and shows the next.
            Assert.Equal(1, ((SpriteComponent)dialogs.Components[0]).Alpha);
            GameHost.Instance.Press(Keys.Enter);
            Assert.Equal(0, ((SpriteComponent)dialogs.Components[0]).Alpha);
            Assert.Equal(1, ((SpriteComponent)dialogs.Components[1]).Alpha);

            GameHost.Instance.Press(Keys.Escape);
            Assert.IsType<TitleScreen>(TopScreen());
        }

        [Fact]
        public void EnterAtTheTitleShowsTheMenuAndAppliesTheSavedOptions()
        {
            // Saves avatar on and volume 0.7, then forces the sound bank to 1, so a 0.7 read later
            // can only come from applying the saved options.
            GameHost.Instance.Run(game =>
            {
                GameStateComponent state = game.Root.Find<GameStateComponent>();
                state.SoundMasterVolume = .7f;
                state.UseAvatar = true;
                game.StorageManager.SelectDeviceThenCall(state.SaveData);
                game.Root.Find<SoundBankComponent>().MasterVolume = 1;
            });
            // Start resets UseAvatar and the volume in the state, and with false it leaves no
            // primary player, so the Enter below must both claim the player and load what was
            // saved.
            GameObject title = Start(manager => new TitleScreen(manager), false);
            TextComponent start = MenuItems(title, 0)[0].Find<TextComponent>();
            // The menu's first item stays hidden until Enter is pressed.
            Assert.Equal(0, start.Alpha);

            GameHost.Instance.Press(Keys.Enter);
            // Cleared once Enter has been handled, so the options saved above do not reach later
            // tests.
            FrameworkTests.ClearSave();
            Assert.Equal(1, start.Alpha);
            Assert.Equal(PlayerIndex.One, GameHost.Instance.Run(game => game.PrimaryPlayer));
            Assert.Equal(.7f, GameHost.Instance.Run(game => game.Root.Find<SoundBankComponent>().MasterVolume));
            Assert.Equal(new[] { "Use Xbox Avatar: Yes", "Sound Volume: 70%" },
                MenuItems(title, 1).Select(item => item.Find<TextComponent>().TextBuilder.ToString()));
        }

        [Fact]
        public void OptionsToggleTheAvatarAndChangeTheVolume()
        {
            GameObject title = Start(manager => new TitleScreen(manager));
            // Down picks the second title item; the first Enter opens its options menu and the
            // second toggles the avatar. Down then Left lowers the volume one step, from the 1 set
            // by Start to 0.9.
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Enter);
            GameHost.Instance.Press(Keys.Enter);
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Left);

            GameHost.Instance.Run(game =>
            {
                Assert.True(game.Root.Find<GameStateComponent>().UseAvatar);
                Assert.Equal(.9f, game.Root.Find<GameStateComponent>().SoundMasterVolume);
                Assert.Equal(.9f, game.Root.Find<SoundBankComponent>().MasterVolume);
            });
            Assert.Equal("Use Xbox Avatar: Yes", MenuItems(title, 1)[0].Find<TextComponent>().TextBuilder.ToString());
        }

        [Fact]
        public void CreditsOpenAndReturnToTheTitle()
        {
            Start(manager => new TitleScreen(manager));
            // Two Downs select the third title item, and the 30 frames give the credits screen
            // time to come up.
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Enter);
            GameHost.Instance.Frames(30);
            Assert.IsType<CreditsScreen>(TopScreen());

            GameHost.Instance.Press(Keys.Enter);
            Assert.IsType<TitleScreen>(TopScreen());
        }

        [Fact]
        public void ExitAsksAndNoClosesThePopup()
        {
            Start(manager => new TitleScreen(manager));
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Down);
            GameHost.Instance.Press(Keys.Enter);
            Assert.IsType<PromptPopup>(TopPopup());

            GameHost.Instance.Press(Keys.Escape);
            Assert.Null(TopPopup());
            Assert.IsType<TitleScreen>(TopScreen());
        }

        [Fact]
        public void StartShowsTheFloorsWithTheUpperOneLocked()
        {
            Start(manager => new TitleScreen(manager));
            GameHost.Instance.Press(Keys.Enter);
            GameObject floors = TopScreen();
            Assert.IsType<LevelSelectScreen>(floors);
            // Start set HighestUnlockedFloor to 1, so of the two floors only the first is open.
            Assert.Equal(new[] { false, true }, MenuItems(floors, 0).Select(item => ((FloorMenuItem)item).LevelIsLocked));

            GameHost.Instance.Press(Keys.Down);
            // Entering the locked floor shows a prompt instead of rooms, and Enter dismisses it.
            GameHost.Instance.Press(Keys.Enter);
            Assert.IsType<PromptPopup>(TopPopup());
            GameHost.Instance.Press(Keys.Enter);
            Assert.Null(TopPopup());
        }

        [Fact]
        public void AFloorOpensTheRoomGridWithLockedRoomsAndBackReturns()
        {
            Start(manager => new LevelSelectScreen(manager, false));
            GameHost.Instance.Press(Keys.Enter);
            GameObject rooms = TopPopup();
            Assert.IsType<RoomSelectPopup>(rooms);
            // HighestUnlockedLevelIndex 0 from Start leaves only the first of the three rooms
            // without a lock.
            Assert.Equal(new[] { false, true, true }, MenuItems(rooms, 0).Select(item => ((RoomMenuItem)item).ShowLock));

            GameHost.Instance.Press(Keys.Right);
            GameHost.Instance.Press(Keys.Enter);
            Assert.IsType<PromptPopup>(TopPopup());
            GameHost.Instance.Press(Keys.Enter);
            // Dismissing the prompt leaves the same room grid on top, not a new one.
            Assert.Same(rooms, TopPopup());

            GameHost.Instance.Press(Keys.Escape);
            Assert.Null(TopPopup());
            // The first Escape closes the room grid, and the second leaves the floors for the
            // title.
            GameHost.Instance.Press(Keys.Escape);
            Assert.IsType<TitleScreen>(TopScreen());
        }

        /// <summary>
        /// Takes every popup off, resets the unlocks and options, and transitions to the new screen
        /// until it is fully on.
        /// </summary>
        internal static GameObject Start(Func<ScreenManager, GameObject> newScreen, bool playerKnown = true)
        {
            GameObject screen = GameHost.Instance.Run(game =>
            {
                // Removing while enumerating the live children would change the collection, so a
                // copy is taken first.
                foreach (GameObject popup in game.ScreenManager.Popups.Children.ToList())
                {
                    popup.Remove();
                }
                GameStateComponent state = game.Root.Find<GameStateComponent>();
                state.HighestUnlockedFloor = 1;
                state.HighestUnlockedLevelIndex = 0;
                state.UseAvatar = false;
                state.SoundMasterVolume = 1;
                // PrimaryPlayer is nullable; null leaves the player unknown, which the title's
                // Enter test needs.
                game.PrimaryPlayer = playerKnown ? PlayerIndex.One : null;
                GameObject created = newScreen(game.ScreenManager);
                game.ScreenManager.TransitionTo(created);
                return created;
            });
            // Steps one frame at a time until TransitionPosition reaches 1, capped at 300 frames;
            // a screen that never finishes still returns after the cap without any error.
            for (int i = 0; i < 300 && GameHost.Instance.Run(game => screen.Find<GameScreenComponent>().TransitionPosition) < 1; i++)
            {
                GameHost.Instance.Frames(1);
            }
            return screen;
        }

        private static GameObject TopScreen()
        {
            // The screen stack's last child is the one on top.
            return GameHost.Instance.Run(game => game.ScreenManager.Screens.Children.Last());
        }

        /// <summary>
        /// The top popup that is on, or null.
        /// </summary>
        private static GameObject TopPopup()
        {
            // Popups still transitioning on or off are skipped, so one that Escape has started
            // closing already counts as gone.
            return GameHost.Instance.Run(game => game.ScreenManager.Popups.Children.LastOrDefault(popup =>
                popup.Find<GameScreenComponent>().TransitionState == ScreenTransitionState.On));
        }

        /// <summary>
        /// The items of the screen's or popup's menu of that index.
        /// </summary>
        private static GameObject[] MenuItems(GameObject owner, int menuIndex)
        {
            // ElementAt counts only Menu children, in child order, and throws if there are fewer
            // than menuIndex + 1.
            return owner.Children.OfType<Menu>().ElementAt(menuIndex).ItemRoot.Children.ToArray();
        }
    }
}
