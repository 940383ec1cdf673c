using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BEPUphysics;
using BEPUphysics.Constraints.SolverGroups;
using BEPUphysics.Entities.Prefabs;
using Demolition.BuildingParts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// Plays the current level's room: builds its parts from the level file, welds the touching
    /// weldable ones, and fires one life at a time from the launcher until the room is clear or
    /// the lives are spent and everything has come to rest; then the stage complete popup shows.
    /// </summary>
    public class GameplayScreen : GameObject
    {
        /// <summary>
        /// The space steps in 1/60 s, so a weld's force is its last impulse times 60.
        /// </summary>
        private const float PHYSICS_STEP = 1 / 60f;

        private const float JAMMING_SECONDS = 5f;

        public GameplayScreen(ScreenManager screenManager)
            : base("GameplayScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.5f;
            m_Screen.TransitionOffTime = 0.5f;
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            PhysicsSpaceComponent physics = new PhysicsSpaceComponent();
            physics.Space.ForceUpdater.Gravity = new Vector3(0, -9.81f, 0);
            AddComponent(physics);
            m_Space = physics.Space;
            AddComponent(new MaterialSetComponent(this, "Content/Materials/Materials.xml"));
            // On the screen, so that ExplosivePack's Nearest finds it.
            new ExplosionHandlerComponent(this);

            AmbientLightComponent ambientLight = new AmbientLightComponent();
            ambientLight.Color = new Vector4(0.35f, 0.35f, 0.35f, 1);
            new GameObject("AmbientLight", this).AddComponent(ambientLight);
            DirectionalLightComponent directionalLight = new DirectionalLightComponent();
            directionalLight.Color = new Vector4(0.75f, 0.75f, 0.7f, 1);
            directionalLight.Direction = new Vector3(0.3f, 1, 0.6f);
            new GameObject("DirectionalLight", this).AddComponent(directionalLight);

            // A new play of the room.
            m_GameState = Nearest<GameStateComponent>();
            m_Level = Nearest<LevelManagerComponent>().CurrentLevel;
            m_GameState.NewGame();
            m_GameState.Score = 0;
            m_GameState.Lives.AddRange(m_Level.Lives);
            // The score icons and smoke of the last play are gone.
            Nearest<ParticleBankComponent>().Clear();

            m_BuildingRoot = new GameObject("BuildingRoot", this);
            m_SceneryRoot = new GameObject("SceneryRoot", this);
            m_ActionCamera = new ActionCamera(this);
            m_ActionCamera.TrackedObjects.Add(m_BuildingRoot);

            XElement level = XElement.Load(m_Level.FilePath);
            foreach (XElement element in level.Elements("Part"))
            {
                AddPart(element);
            }
            WeldTouchingParts();

            XElement launcher = level.Element("Launcher");
            m_Launcher = new HumanLauncher(this);
            m_Launcher.BaseTransform = Matrix.CreateFromQuaternion(ParseQuaternion((string)launcher.Attribute("Orientation"))) *
                Matrix.CreateTranslation(ParseVector((string)launcher.Attribute("Position")));
            LoadProjectile();

            new LivesDisplay(this);
            new ScoreDisplay(this);
            new JammingController(this);
        }

        private void HandleInput(InputContext input)
        {
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f)
            {
                return;
            }

            if (m_Launcher.IsLoaded)
            {
                if (input.IsSinglePress(Buttons.A, Game.PrimaryPlayer) || input.IsSinglePress(Keys.Space))
                {
                    Launch();
                }
                else if (m_GameState.MultipleEquipmentTypes)
                {
                    if (input.IsSinglePress(Buttons.DPadRight, Game.PrimaryPlayer) || input.IsSinglePress(Keys.Right))
                    {
                        SelectEquipment(1);
                    }
                    else if (input.IsSinglePress(Buttons.DPadLeft, Game.PrimaryPlayer) || input.IsSinglePress(Keys.Left))
                    {
                        SelectEquipment(-1);
                    }
                }
            }
            else if (m_GameState.ActiveProjectileEquipment == EquipmentType.Jamming && !m_GameState.ActiveEquipmentUsed &&
                (input.IsSinglePress(Buttons.X, Game.PrimaryPlayer) || input.IsSinglePress(Keys.LeftAlt)))
            {
                m_GameState.JammingTimeRemaining = JAMMING_SECONDS;
                m_GameState.ActiveEquipmentUsed = true;
            }
        }

        private void OnUpdate(GameTime gameTime)
        {
            // A screen on its way out leaves the game state to the next one.
            if (m_Screen.TransitionState != ScreenTransitionState.On)
            {
                return;
            }

            m_GameState.UpdateState(gameTime);

            // A weld breaks once the force that holds it together passes the level's strength.
            for (int i = m_Welds.Count - 1; i >= 0; i--)
            {
                if (m_Welds[i].BallSocketJoint.TotalImpulse.Length() / PHYSICS_STEP > m_Level.AutoWeldStrength)
                {
                    m_Space.Remove(m_Welds[i]);
                    m_Welds.RemoveAt(i);
                }
            }

            if (m_Launched && m_GameState.LevelIsStable)
            {
                m_Launched = false;
                if (m_GameState.CratesRemaining > 0 && m_GameState.Lives.Count > 0)
                {
                    // The spent human stays in the room, but its unused pack can no longer fire.
                    foreach (ExplosivePack pack in m_Projectile.Children.OfType<ExplosivePack>().ToList())
                    {
                        pack.Remove();
                    }
                    LoadProjectile();
                }
                else
                {
                    Game.ScreenManager.TransitionPopupOn(new StageCompletePopup(Game.ScreenManager));
                }
            }
        }

        /// <summary>
        /// Fires the loaded human, which takes its life out of Lives, and follows it with the
        /// action camera.
        /// </summary>
        private void Launch()
        {
            m_Launcher.Launch();
            m_GameState.Lives.RemoveAt(m_GameState.Lives.Count - 1);
            m_Launched = true;

            m_ActionCamera.PlayerEntity = m_Projectile.Ragdoll.Body;
            m_ActionCamera.InitializeFrom(m_Launcher.Find<CameraComponent>());
            Game.RenderManager.ActiveCamera = m_ActionCamera;
        }

        /// <summary>
        /// Loads a human with the selected equipment (the last of Lives) onto the launcher and
        /// returns to the launcher's camera.
        /// </summary>
        private void LoadProjectile()
        {
            m_Projectile = new HumanProjectile(this);
            // Placed at once, so that its bodies never stand in the room before the launcher's
            // update puts them on it.
            m_Projectile.SetPositionOnLauncher(m_Launcher.BaseTransform);
            m_GameState.ActiveProjectileEquipment = m_GameState.SelectedEquipment;
            m_GameState.ActiveEquipmentUsed = false;
            if (m_GameState.SelectedEquipment == EquipmentType.Explosive)
            {
                new ExplosivePack(m_Projectile);
            }
            m_Launcher.LoadProjectile(m_Projectile);
            Game.RenderManager.ActiveCamera = m_Launcher;
        }

        /// <summary>
        /// Rotates Lives by one step in the direction until another equipment type comes last,
        /// and reloads the launcher with it.
        /// </summary>
        private void SelectEquipment(int direction)
        {
            List<EquipmentType> lives = m_GameState.Lives;
            EquipmentType previous = m_GameState.SelectedEquipment;
            while (m_GameState.SelectedEquipment == previous)
            {
                if (direction > 0)
                {
                    lives.Insert(0, lives[lives.Count - 1]);
                    lives.RemoveAt(lives.Count - 1);
                }
                else
                {
                    lives.Add(lives[0]);
                    lives.RemoveAt(0);
                }
            }
            m_Launcher.UnloadProjectile();
            m_Projectile.Remove();
            m_Projectile.Dispose();
            LoadProjectile();
        }

        /// <summary>
        /// Creates the part of a level file's Part element as the Demolition.BuildingParts class
        /// of its name.
        /// </summary>
        private void AddPart(XElement element)
        {
            PartSettings settings = new PartSettings((string)element.Attribute("Settings"));
            settings.Position = ParseVector((string)element.Attribute("Position"));
            settings.Orientation = ParseQuaternion((string)element.Attribute("Orientation"));
            settings.Scale = ParseVector((string)element.Attribute("Scale"));
            if (element.Element("Vertices") != null)
            {
                float[] vertices = ParseFloats(element.Element("Vertices").Value);
                settings.Vertices = new Vector3[vertices.Length / 3];
                for (int i = 0; i < settings.Vertices.Length; i++)
                {
                    settings.Vertices[i] = new Vector3(vertices[3 * i], vertices[3 * i + 1], vertices[3 * i + 2]);
                }
                settings.Indices = ParseFloats(element.Element("Indices").Value).Select(index => (int)index).ToArray();
            }

            Type type = typeof(BuildingPart).Assembly.GetType("Demolition.BuildingParts." + settings.Name, true);
            object part = type.GetConstructor(new[] { typeof(PartSettings), typeof(GameObject), typeof(GameObject) })
                .Invoke(new object[] { settings, m_BuildingRoot, m_SceneryRoot });
            if (part is SceneryMesh)
            {
                m_ActionCamera.SetSceneryMesh((SceneryMesh)part);
            }
        }

        /// <summary>
        /// Joins the weldable boxes (those under the building root) whose bounds touch; the
        /// weldable boxes were grown by BuildingPart.WELD_SCALING, so touching ones overlap.
        /// </summary>
        private void WeldTouchingParts()
        {
            List<Box> boxes = new List<Box>();
            foreach (GameObject part in m_BuildingRoot.Children)
            {
                EntityComponent entity = part.Find<EntityComponent>();
                if (entity != null && entity.Entity is Box)
                {
                    boxes.Add((Box)entity.Entity);
                }
            }
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (GetBounds(boxes[i]).Intersects(GetBounds(boxes[j])))
                    {
                        WeldJoint weld = new WeldJoint(boxes[i], boxes[j]);
                        m_Space.Add(weld);
                        m_Welds.Add(weld);
                    }
                }
            }
        }

        private static BoundingBox GetBounds(Box box)
        {
            Vector3 half = new Vector3(box.Width, box.Height, box.Length) / 2;
            Vector3[] corners = new BoundingBox(-half, half).GetCorners();
            Matrix world = box.WorldTransform;
            Vector3.Transform(corners, ref world, corners);
            return BoundingBox.CreateFromPoints(corners);
        }

        private static float[] ParseFloats(string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => float.Parse(value, CultureInfo.InvariantCulture)).ToArray();
        }

        private static Vector3 ParseVector(string text)
        {
            float[] values = ParseFloats(text);
            return new Vector3(values[0], values[1], values[2]);
        }

        private static Quaternion ParseQuaternion(string text)
        {
            float[] values = ParseFloats(text);
            return new Quaternion(values[0], values[1], values[2], values[3]);
        }

        private ActionCamera m_ActionCamera;
        private GameObject m_BuildingRoot;
        private GameStateComponent m_GameState;
        private bool m_Launched;
        private HumanLauncher m_Launcher;
        private GameLevel m_Level;
        private HumanProjectile m_Projectile;
        private GameScreenComponent m_Screen;
        private GameObject m_SceneryRoot;
        private Space m_Space;
        private List<WeldJoint> m_Welds = new List<WeldJoint>();
    }
}
