/*
 * Drives three screens that no menu leads to, each built directly: the stage select, the
 * instancing test and the massive physics demo. Each test opens its screen through
 * ScreenTests.Start, which clears popups, resets unlocks and waits out the screen's transition.
 * The test then feeds key presses and frame steps through the shared GameHost.Instance and reads
 * results back from the scene graph. Child and Heights pull named children and body heights out of
 * that graph.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Demolition.Tests
{
    /// <summary>
    /// The screens that no menu leads to, each constructed on the real game and run for some
    /// frames. Each test ends back at a title screen.
    /// </summary>
    public class RoutelessScreenTests
    {
        [Fact]
        public void StageSelectDownMovesTheMarkerAndEnterDescribesThatLevel()
        {
            // The level manager lives on the shared game and ScreenTests.Start does not reset it,
            // so the level is set to 0 first; one Down must then land on index 1.
            GameHost.Instance.Run(game => game.Root.Find<LevelManagerComponent>().SetCurrentLevel(0));
            GameObject select = ScreenTests.Start(manager => new StageSelectScreen(manager));
            TextComponent menu = Child(select, "MenuText").Find<TextComponent>();

            GameHost.Instance.Press(Keys.Down);
            // The selected row is the one prefixed with '>', found by splitting the menu text on
            // newlines.
            string[] rows = menu.TextBuilder.ToString().Split('\n');
            Assert.False(rows[0].StartsWith(">"));
            Assert.StartsWith(">", rows[1]);
            GameLevel level = GameHost.Instance.Run(game => game.Root.Find<LevelManagerComponent>().CurrentLevel);
            Assert.Equal(1, level.Index);

            GameHost.Instance.Press(Keys.Enter);
            // Single fails if Enter opened no popup or more than one.
            GameObject popup = GameHost.Instance.Run(game => game.ScreenManager.Popups.Children.Single());
            Assert.IsType<StageDescriptionPopup>(popup);
            Assert.Equal(level.Title, Child(popup, "TitleText").Find<TextComponent>().TextBuilder.ToString());

            GameHost.Instance.Press(Keys.Escape);
            Assert.Empty(GameHost.Instance.Run(game => game.ScreenManager.Popups.Children.ToList()));
            GameHost.Instance.Press(Keys.Escape);
            Assert.IsType<TitleScreen>(GameHost.Instance.Run(game => game.ScreenManager.Screens.Children.Last()));
        }

        [Fact]
        public void SpaceAddsAHundredInstancesToTheThousand()
        {
            GameObject screen = ScreenTests.Start(manager => new InstancingTestScreen(manager));
            TextComponent count = screen.Find<TextComponent>();
            Assert.Equal("1000", count.TextBuilder.ToString());

            GameHost.Instance.Press(Keys.Space);
            Assert.Equal("1100", count.TextBuilder.ToString());
            // Besides the counter, the scene must hold exactly 1100 children with an
            // InstancedModelComponent, so text and scene agree.
            Assert.Equal(1100, GameHost.Instance.Run(game =>
                Child(screen, "3dSceneRoot").Children.Count(child => child.Find<InstancedModelComponent>() != null)));

            // Returns to a title screen, as every test in this class ends.
            ScreenTests.Start(manager => new TitleScreen(manager));
        }

        [Fact]
        public void DroppedBodiesFallAndRestOnTheTerrainUntilPPausesThePhysics()
        {
            GameObject sceneRoot = Child(ScreenTests.Start(manager => new MassivePhysicsScreen(manager)), "3dSceneRoot");
            GameHost.Instance.Frames(40);
            float[] before = Heights(sceneRoot);
            GameHost.Instance.Frames(20);
            float[] after = Heights(sceneRoot);
            // More bodies after 20 more frames means the screen keeps dropping them; Zip pairs
            // only the first before.Length bodies, so newcomers are ignored and each earlier body
            // must be strictly lower.
            Assert.True(after.Length > before.Length);
            Assert.All(before.Zip(after), pair => Assert.True(pair.Second < pair.First));
            // They fall 50 units, in about 3.2 s, onto the terrain's top at 0.
            GameHost.Instance.Frames(300);
            // Only the first five, added earliest, are checked to rest within 2 units above the
            // terrain's top.
            Assert.All(Heights(sceneRoot).Take(5), height => Assert.InRange(height, 0, 2));

            GameHost.Instance.Press(Keys.P);
            float[] paused = Heights(sceneRoot);
            GameHost.Instance.Frames(20);
            // Exact array equality: no position changed and no body was added while paused.
            Assert.Equal(paused, Heights(sceneRoot));

            ScreenTests.Start(manager => new TitleScreen(manager));
        }

        private static GameObject Child(GameObject parent, string name)
        {
            // First throws when no child has that name, so a missing child fails the test here.
            return parent.Children.First(child => child.Name == name);
        }

        /// <summary>
        /// The heights of the dropped barrels and rocks, in the order they were added.
        /// </summary>
        private static float[] Heights(GameObject sceneRoot)
        {
            // Every child with an InstancedModelComponent must also carry an EntityComponent, or
            // reading its position throws.
            return GameHost.Instance.Run(game => sceneRoot.Children
                .Where(child => child.Find<InstancedModelComponent>() != null)
                .Select(child => child.Find<EntityComponent>().Entity.Position.Y).ToArray());
        }
    }
}
