/*
 * Gameplay tests run through the shared game. Part tests build a gravity-free room with NewRoom,
 * create a part by its class name with NewPart, and often throw a 0.3-unit box at it with an
 * impulse. They step frames and then check score, parent, children, position or velocity before
 * removing the room. Screen tests use Start to clear every screen and popup, pick a level by title
 * and move to a new GameplayScreen. They then play it with held keys through Frames and Press.
 * Objects made on the game's thread are kept in locals and read back in later Run calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Demolition.Tests
{
    /// <summary>
    /// The parts, the explosion, the game state and the gameplay screen, through the real game.
    /// Parts are tried in a bare room without gravity; rooms are played from their level files,
    /// mostly level 0, the first floor's Archives (two wine crates under a plank).
    /// </summary>
    public class GameplayTests
    {
        [Theory]
        [InlineData("WineCrate", 50)]
        [InlineData("SmallPlankA", 10)]
        public void PartHitHardBreaksScoresAndRemovesItself(string name, int points)
        {
            GameObject room = null;
            BuildingPart part = GameHost.Instance.Run(game =>
            {
                // The score is zeroed, so the check compares only this part's points.
                game.Root.Find<GameStateComponent>().Score = 0;
                room = NewRoom(game);
                // With mass 1, the impulse of 10 along -z gives the box about 10 units/s toward
                // the part at the origin. Without gravity it flies straight and covers the 2 units
                // well within the 30 frames (0.5 s).
                Box hammer = new Box(new Vector3(0, 0, 2), 0.3f, 0.3f, 0.3f, 1);
                room.Find<PhysicsSpaceComponent>().Space.Add(hammer);
                hammer.ApplyImpulse(hammer.Position, new Vector3(0, 0, -10));
                return NewPart(room, name, Vector3.Zero);
            });

            GameHost.Instance.Frames(30);

            GameHost.Instance.Run(game =>
            {
                Assert.Equal(points, game.Root.Find<GameStateComponent>().Score);
                // A broken part has been taken out of the tree, so it has no parent.
                Assert.Null(part.Parent);
                room.Remove();
            });
        }

        [Fact]
        public void BodyHittingAHangingPlatformsRopeCutsIt()
        {
            GameObject room = null;
            BuildingPart platform = GameHost.Instance.Run(game =>
            {
                room = NewRoom(game);
                // The front right rope hangs at x = z = 1.9, from the platform's top at 0.1 to
                // the anchor 2.5 above.
                Box hammer = new Box(new Vector3(1.9f, 1.35f, 4), 0.3f, 0.3f, 0.3f, 1);
                room.Find<PhysicsSpaceComponent>().Space.Add(hammer);
                hammer.ApplyImpulse(hammer.Position, new Vector3(0, 0, -10));
                return NewPart(room, "HangingPlatform", Vector3.Zero);
            });
            // The platform starts with four children, and the hit is expected to leave three.
            Assert.Equal(4, GameHost.Instance.Run(game => platform.Children.Count));

            GameHost.Instance.Frames(30);

            GameHost.Instance.Run(game =>
            {
                Assert.Equal(3, platform.Children.Count);
                room.Remove();
            });
        }

        [Fact]
        public void CageDoorSwingsOpenAfterTwoSeconds()
        {
            GameObject room = null;
            Entity door = GameHost.Instance.Run(game =>
            {
                room = NewRoom(game);
                return NewPart(room, "CageDoor", Vector3.Zero).Find<EntityComponent>().Entity;
            });

            // 110 frames are about 1.83 s, just short of two seconds, so the door should still be
            // at its closed height. 90 more frames bring the time to 3.33 s.
            GameHost.Instance.Frames(110);
            Assert.InRange(GameHost.Instance.Run(game => door.Position.Y), -0.05f, 0.05f);
            // Open, the door stands out level from its hinge, 0.95 above its closed centre.
            GameHost.Instance.Frames(90);

            GameHost.Instance.Run(game =>
            {
                Assert.InRange(door.Position.Y, 0.85f, 1.05f);
                room.Remove();
            });
        }

        [Fact]
        public void ExplosionPushesDynamicPartsAwayAndLeavesKinematicOnes()
        {
            GameObject room = null;
            ExplosionHandlerComponent explosions = null;
            Entity[] parts = GameHost.Instance.Run(game =>
            {
                room = NewRoom(game);
                explosions = new ExplosionHandlerComponent(room);
                // The metal plank stands at x = 1 and the cage at x = -1, on either side of the
                // explosion at the origin.
                return new[] { "MetalPlankA", "Cage1x1" }.Select((name, i) =>
                    NewPart(room, name, new Vector3(i == 0 ? 1 : -1, 0, 0)).Find<EntityComponent>().Entity).ToArray();
            });
            // One frame is stepped before the explosion.
            GameHost.Instance.Frames(1);

            GameHost.Instance.Run(game =>
            {
                explosions.Explode(3, 2, Vector3.Zero);
                // The plank on the +x side moves away along +x. The cage's velocity stays exactly
                // zero.
                Assert.True(parts[0].LinearVelocity.X > 0);
                Assert.Equal(Vector3.Zero, parts[1].LinearVelocity);
                room.Remove();
            });
        }

        [Fact]
        public void ActionCameraBacksOffForAMovingBodyFarOnTheNegativeSide()
        {
            GameObject room = null;
            GameObject previousCamera = null;
            ActionCamera actionCamera = GameHost.Instance.Run(game =>
            {
                room = NewRoom(game);
                ActionCamera created = new ActionCamera(room);
                created.PlayerEntity = new Box(Vector3.Zero, 0.3f, 0.3f, 0.3f, 1);
                // The camera starts 5 units out along +z.
                created.InitializeFrom(new CameraComponent() { ViewInverse = Matrix.CreateTranslation(0, 0, 5) });
                // With the player at the origin the centroid is at x = -2, so the far body lies 8
                // from it and the near ones 3: the distance must fit 8, 8 / tan 40° × 2.5 ≈ 23.8.
                foreach (Vector3 position in new[] { new Vector3(1, 1, 0), new Vector3(1, -1, 0), new Vector3(-10, 0, 0) })
                {
                    Box body = new Box(position, 0.3f, 0.3f, 0.3f, 1);
                    room.Find<PhysicsSpaceComponent>().Space.Add(body);
                    new GameObject("Mover", room).AddComponent(new EntityComponent(body));
                    // The impulse along z sets each body moving.
                    body.ApplyImpulse(position, Vector3.UnitZ);
                }
                // The room is tracked, and its children include the three movers.
                created.TrackedObjects.Add(room);
                previousCamera = game.RenderManager.ActiveCamera;
                // The test camera is made active for one frame. The previous camera is put back
                // afterwards so that later tests keep the game's own.
                game.RenderManager.ActiveCamera = created;
                return created;
            });

            GameHost.Instance.Frames(1);

            GameHost.Instance.Run(game =>
            {
                game.RenderManager.ActiveCamera = previousCamera;
                // The private field is read by reflection, so a rename of m_TargetDistance breaks
                // this line.
                float distance = (float)typeof(ActionCamera).GetField("m_TargetDistance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(actionCamera);
                Assert.InRange(distance, 23.5f, 24.5f);
                room.Remove();
            });
        }

        [Fact]
        public void StateCountsTheCratesAndIsStableAfterAStillSecond()
        {
            // The transition is not awaited here, so the first frame counts the level just after
            // it is built.
            Start(false);
            GameHost.Instance.Frames(1);
            GameStateComponent state = GameHost.Instance.Run(game => game.Root.Find<GameStateComponent>());
            // Level 0 holds two crates, and three destructibles in all.
            Assert.Equal(2, state.CratesRemaining);
            Assert.Equal(3, state.DestructiblesRemaining);
            Assert.False(state.LevelIsStable);

            // After 61 frames, about one second, the room is expected to have settled.
            GameHost.Instance.Frames(60);
            Assert.True(state.LevelIsStable);
        }

        [Fact]
        public void LaunchSendsTheHumanAlongTheAimAndEmptiesTheLauncher()
        {
            GameObject screen = Start();
            HumanLauncher launcher = screen.Children.OfType<HumanLauncher>().Single();
            HumanProjectile human = screen.Children.OfType<HumanProjectile>().Single();
            // D is held for 20 frames to turn the aim, and the aim is then read as the launcher
            // camera's forward vector.
            GameHost.Instance.Frames(20, Keys.D);
            Vector3 aim = GameHost.Instance.Run(game => launcher.Find<CameraComponent>().ViewInverse.Forward);

            GameHost.Instance.Frames(1, Keys.Space);
            GameHost.Instance.Frames(5);

            GameHost.Instance.Run(game =>
            {
                Vector3 velocity = human.Ragdoll.Body.LinearVelocity;
                Assert.False(launcher.IsLoaded);
                Assert.Equal(2, game.Root.Find<GameStateComponent>().Lives.Count);
                // Multiplying by (1, 0, 1) drops the vertical part, so only the horizontal
                // direction of flight is compared with the aim.
                Assert.InRange(Vector3.Dot(Vector3.Normalize(velocity * new Vector3(1, 0, 1)), aim), 0.99f, 1.01f);
                Assert.InRange(velocity.Length(), 9, 12);
            });
        }

        [Fact]
        public void ClearedRoomEndsInThePopupWithTheSpareLivesBonusAndNextUnlocksAndSavesTheNextRoom()
        {
            GameHost.Instance.Run(game =>
            {
                // Only room 0 is unlocked at the start, so clearing it must raise the index to 1.
                // A device is selected up front with an empty callback.
                game.Root.Find<GameStateComponent>().HighestUnlockedLevelIndex = 0;
                game.StorageManager.SelectDeviceThenCall(() => { });
            });
            Start();
            GameHost.Instance.Frames(1, Keys.Space);
            // 600 frames give the launch ten seconds to clear the room.
            GameHost.Instance.Frames(600);

            GameHost.Instance.Run(game =>
            {
                GameStateComponent state = game.Root.Find<GameStateComponent>();
                GameObject popup = game.ScreenManager.Popups.Children.Single();
                Assert.IsType<StageCompletePopup>(popup);
                Assert.Equal("Room Complete", popup.Children.First(child => child.Name == "TitleText").Find<TextComponent>().TextBuilder.ToString());
                Assert.Equal(0, state.CratesRemaining);
                Assert.Empty(state.Lives);
                // The lower bound is 2 × 50 + 2 × 200 = 500.
                Assert.True(state.Score >= 2 * 50 + 2 * 200);
            });

            // Enter on the popup moves play to the next room, and the file is read after that
            // press.
            GameHost.Instance.Press(Keys.Enter);
            // Exactly one save file must exist. Its third line is checked below as the unlocked
            // room index.
            string[] saved = File.ReadAllLines(Directory.GetFiles(GameHost.Instance.SaveFolder, "SaveData.txt", SearchOption.AllDirectories).Single());
            // Deleted at once, so later tests start with no save.
            FrameworkTests.ClearSave();
            GameHost.Instance.Run(game =>
            {
                Assert.Equal(1, game.Root.Find<LevelManagerComponent>().CurrentLevel.Index);
                Assert.Equal(1, game.Root.Find<GameStateComponent>().HighestUnlockedLevelIndex);
                Assert.Equal("1", saved[2]);
                // Reset, since the game state is shared with the other tests.
                game.Root.Find<GameStateComponent>().HighestUnlockedLevelIndex = 0;
            });
        }

        [Fact]
        public void SpentHumansPackNoLongerFiresOnceTheNextLifeIsLoaded()
        {
            GameObject screen = Start(true, "Corner Office");
            HumanLauncher launcher = screen.Children.OfType<HumanLauncher>().Single();
            // Aimed away from the crates, so that the room is not cleared.
            GameHost.Instance.Frames(60, Keys.A);
            GameHost.Instance.Frames(1, Keys.Space);
            // Polls every half second, up to 40 times (20 s), until the launcher is loaded again.
            for (int i = 0; i < 40 && !GameHost.Instance.Run(game => launcher.IsLoaded); i++)
            {
                GameHost.Instance.Frames(30);
            }

            GameHost.Instance.Press(Keys.LeftAlt);
            GameHost.Instance.Run(game =>
            {
                Assert.True(launcher.IsLoaded);
                Assert.Equal(EquipmentType.Explosive, game.Root.Find<GameStateComponent>().ActiveProjectileEquipment);
                Assert.False(game.Root.Find<GameStateComponent>().ActiveEquipmentUsed);
            });
        }

        /// <summary>
        /// A physics space without gravity and the materials, under the game's root.
        /// </summary>
        private static GameObject NewRoom(TestGame game)
        {
            GameObject room = new GameObject("TestRoom", game.Root);
            room.AddComponent(new PhysicsSpaceComponent());
            room.AddComponent(new MaterialSetComponent(room, "Content/Materials/Materials.xml"));
            return room;
        }

        private static BuildingPart NewPart(GameObject room, string name, Vector3 position)
        {
            PartSettings settings = new PartSettings(name);
            settings.Position = position;
            // The class is looked up by name under Demolition.BuildingParts and built from
            // (settings, room, room). A name with no such class makes GetType return null, and
            // CreateInstance then throws.
            return (BuildingPart)Activator.CreateInstance(typeof(BuildingPart).Assembly.GetType("Demolition.BuildingParts." + name), settings, room, room);
        }

        /// <summary>
        /// Takes every screen and popup out and plays the level of the title, by default level 0,
        /// until its screen is fully on and takes input.
        /// </summary>
        private static GameObject Start(bool fullyOn = true, string title = "Archives")
        {
            GameObject screen = GameHost.Instance.Run(game =>
            {
                // Copied with ToList first, since Remove changes these child collections during
                // the loop.
                foreach (GameObject other in game.ScreenManager.Screens.Children.Concat(game.ScreenManager.Popups.Children).ToList())
                {
                    other.Remove();
                }
                game.PrimaryPlayer = PlayerIndex.One;
                LevelManagerComponent levels = game.Root.Find<LevelManagerComponent>();
                // FindIndex gives -1 for a title that no level has.
                levels.SetCurrentLevel(levels.Levels.FindIndex(level => level.Title == title));
                GameObject created = new GameplayScreen(game.ScreenManager);
                game.ScreenManager.TransitionTo(created);
                return created;
            });
            // Waits at most 300 frames (5 s) for TransitionPosition to reach 1. With fullyOn false
            // the loop is skipped.
            for (int i = 0; i < 300 && fullyOn && GameHost.Instance.Run(game => screen.Find<GameScreenComponent>().TransitionPosition) < 1; i++)
            {
                GameHost.Instance.Frames(1);
            }
            return screen;
        }
    }
}
