/*
 * Tests of the framework's small pieces and of saving. Most of them drive the one shared game
 * through GameHost.Instance.Run on its own thread and step time with Frames, each frame 1/60 s.
 * The save tests write through the game's StorageManager, load into a second GameStateComponent
 * made by LoadFresh, and delete SaveData.txt with ClearSave so that no file is left for later
 * tests. The game and its high-score list outlive each test, so tests that change scores set them
 * back to zero before they return.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Demolition.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void NearestFindsSelfBeforeAncestors()
        {
            GameObject parent = new GameObject("Parent");
            parent.AddComponent(new UpdateableComponent());
            GameObject child = new GameObject("Child", parent);
            UpdateableComponent own = new UpdateableComponent();
            child.AddComponent(own);

            // The child's own component is found before the parent's, and a grandchild with none
            // of its own gets the child's, not the parent's.
            Assert.Same(own, child.Nearest<UpdateableComponent>());
            Assert.Same(own, new GameObject("Grandchild", child).Nearest<UpdateableComponent>());
        }

        [Fact]
        public void SinglePressIsTrueForOneFrameOnly()
        {
            InputContext input = new InputContext();
            GamePadState[] pads = new GamePadState[4];
            KeyboardState enter = new KeyboardState(Keys.Enter);

            // Enter is held down on two updates in a row. Only the first counts as a single press,
            // while IsDown stays true on both.
            input.Update(enter, new MouseState(), pads);
            Assert.True(input.IsSinglePress(Keys.Enter));
            input.Update(enter, new MouseState(), pads);
            Assert.False(input.IsSinglePress(Keys.Enter));
            Assert.True(input.IsDown(Keys.Enter));
        }

        [Fact]
        public void EventTimerFiresItsActionsAtTheirTimesInOrder()
        {
            List<string> fired = new List<string>();
            // The action at .5 is added before the one at .2, so the firing order must come from
            // the times and not from the order they were added.
            EventTimer timer = GameHost.Instance.Run(game =>
            {
                EventTimer newTimer = new EventTimer(game.Root);
                newTimer.At(.5f, () => fired.Add("second"));
                newTimer.At(.2f, () => fired.Add("first"));
                newTimer.Start();
                return newTimer;
            });

            // 11 frames come to 0.183 s, before .2; 13 come to 0.217 s, past .2; 31 come to 0.517
            // s, past .5.
            GameHost.Instance.Frames(11);
            Assert.Empty(fired);
            GameHost.Instance.Frames(2);
            Assert.Equal(new[] { "first" }, fired);
            GameHost.Instance.Frames(18);
            Assert.Equal(new[] { "first", "second" }, fired);
            // The timer hangs under the shared root, so it is removed there to keep it out of
            // later tests.
            GameHost.Instance.Run(game => timer.Remove());
        }

        [Fact]
        public void EaseOutAnimationIsAheadOfLinearAndReachesItsEndAtItsDuration()
        {
            SpriteComponent sprite = new SpriteComponent();
            PropertyAnimation animation = GameHost.Instance.Run(game => new PropertyAnimation<SpriteComponent, float>(game.Root,
                new SpriteAlphaSetter(sprite), new FloatInterpolator(0, 1, InterpolationType.EaseOut), .5f));
            GameHost.Instance.Run(game => animation.Start());

            // 15 frames are 0.25 s, half of the .5 s duration. Linear would give 0.5 there, while
            // ease-out is expected ahead of it. After 31 frames (0.517 s) the alpha sits exactly
            // at its end value of 1.
            GameHost.Instance.Frames(15);
            Assert.InRange(sprite.Alpha, .6f, .9f);
            GameHost.Instance.Frames(16);
            Assert.Equal(1, sprite.Alpha);
            GameHost.Instance.Run(game => animation.Remove());
        }

        /// <summary>
        /// 11 takes "th" although it ends in 1, and 22 takes "nd".
        /// </summary>
        [Theory]
        [InlineData(1, "1st")]
        [InlineData(2, "2nd")]
        [InlineData(3, "3rd")]
        [InlineData(4, "4th")]
        [InlineData(11, "11th")]
        [InlineData(22, "22nd")]
        public void GetOrdinalGivesTheEnglishSuffix(int number, string expected)
        {
            Assert.Equal(expected, StringUtilities.GetOrdinal(number));
        }

        [Fact]
        public void SaveThenLoadInANewGameStateRestoresProgressAndOptions()
        {
            GameHost.Instance.Run(game =>
            {
                GameStateComponent state = game.Root.Find<GameStateComponent>();
                List<int> scores = game.Root.Find<LevelManagerComponent>().HighScores;
                scores[0] = 460;
                scores[2] = 120;
                state.HighestUnlockedFloor = 2;
                state.HighestUnlockedLevelIndex = 3;
                state.MusicMasterVolume = .3f;
                state.SoundMasterVolume = .6f;
                state.UseAvatar = true;
                game.StorageManager.SelectDeviceThenCall(state.SaveData);
                // Scores are zeroed in memory after saving, so the check below passes only if
                // loading wrote 460 and 120 back into this same list. Index 1 was never set and
                // stays 0.
                scores[0] = scores[2] = 0;

                GameStateComponent loaded = LoadFresh(game);
                Assert.Equal(new[] { 460, 0, 120 }, scores.GetRange(0, 3));
                Assert.Equal(2, loaded.HighestUnlockedFloor);
                Assert.Equal(3, loaded.HighestUnlockedLevelIndex);
                Assert.Equal(.3f, loaded.MusicMasterVolume);
                Assert.Equal(.6f, loaded.SoundMasterVolume);
                Assert.True(loaded.UseAvatar);
                scores[0] = scores[2] = 0;
            });
            ClearSave();
        }

        [Fact]
        public void LoadWithNoSavedFileKeepsTheDefaults()
        {
            // Cleared first, so that a file left by another test cannot be loaded.
            ClearSave();
            GameHost.Instance.Run(game =>
            {
                GameStateComponent loaded = LoadFresh(game);
                Assert.Equal(1, loaded.HighestUnlockedFloor);
                Assert.Equal(0, loaded.HighestUnlockedLevelIndex);
                Assert.Equal(1, loaded.SoundMasterVolume);
                Assert.False(loaded.UseAvatar);
            });
        }

        [Fact]
        public void MalformedScoreLineKeepsTheScoresParsedBeforeIt()
        {
            GameHost.Instance.Run(game =>
            {
                List<int> scores = game.Root.Find<LevelManagerComponent>().HighScores;
                // Set before the load to show that an unparsable entry leaves the value already in
                // the list.
                scores[2] = 5;
                game.StorageManager.SelectDeviceThenCall(() => { });
                using (StreamWriter writer = new StreamWriter(game.StorageManager.GetStorageContainer().CreateFile("SaveData.txt")))
                {
                    // The score line reads 10, 20, x, 40. Loading keeps 10 and 20, leaves index 2
                    // at its 5, and leaves index 3 at 0, so 40 after the bad entry is not taken.
                    writer.Write("10,20,x,40\n2\n1\n1\n1\nFalse\n");
                }

                LoadFresh(game);
                Assert.Equal(new[] { 10, 20, 5, 0 }, scores.GetRange(0, 4));
                scores[0] = scores[1] = scores[2] = 0;
            });
            ClearSave();
        }

        /// <summary>
        /// A new game state beside the game's own, loaded from storage and then detached again.
        /// </summary>
        private static GameStateComponent LoadFresh(TestGame game)
        {
            // A second state, added under the root for the load and taken off again afterwards, so
            // the root is left as it was.
            GameStateComponent state = new GameStateComponent(game.Root);
            game.Root.AddComponent(state);
            game.StorageManager.SelectDeviceThenCall(state.LoadData);
            game.Root.Components.Remove(state);
            return state;
        }

        internal static void ClearSave()
        {
            // Searched through all subfolders, since a container's folder lies some levels below
            // SaveFolder.
            foreach (string file in Directory.GetFiles(GameHost.Instance.SaveFolder, "SaveData.txt", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }
    }
}
