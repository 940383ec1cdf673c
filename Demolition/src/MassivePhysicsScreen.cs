/*
 * Runs a stress-test screen that keeps dropping physics bodies onto a terrain. The constructor
 * registers the screen and attaches content, materials, input, update and a multithreaded physics
 * space, then builds the camera, lights, sky and terrain. One terrain model feeds both rendering
 * and a static collision mesh. HandleInput only acts while the screen is on top and fully shown.
 * Each active frame, OnUpdate drops a mix of barrels and rocks at random points above the terrain,
 * on a schedule that speeds up and then stops.
 */
using System;
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.DataStructures;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition {
    /// <summary>
    /// A screen dynamically adding rigid bodies to demonstrate stresstest the engine with many objects.
    /// </summary>
    public class MassivePhysicsScreen : GameObject {
        public MassivePhysicsScreen(ScreenManager screenManager) : base("MassivePhysicsScreen") {
            // Register this screen
            screenManager.Screens.Add(this);

            // Create screen
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.2f;
            m_Screen.TransitionOffTime = 0.2f;
            // The shared fade layer follows this screen's 0.2-second transitions on and off.
            m_Screen.OnTransitionChanged = Game.ScreenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);
            
            // Needed for loading content
            AddComponent(new ContentManagerComponent(Game));
            
            // Needed for materials
            AddComponent(new MaterialSetComponent(this, "Content\\Materials\\Materials.xml"));

            // Input handler
            var inputHandler = new InputHandlerComponent();
            inputHandler.HandleInput = HandleInput;
            AddComponent(inputHandler);

            // Updates when screen is shown
            var updatable = new UpdateableComponent();
            updatable.OnUpdate = OnUpdate;
            AddComponent(updatable);
            
            // Add physics space and start update thread
            var physicsSpace = new PhysicsSpaceComponent();
            m_Space = physicsSpace.Space;
            AddComponent(physicsSpace);
            // Gravity points down the y axis at 9.81.
            m_Space.ForceUpdater.Gravity = new Vector3(0.0f, -9.81f, 0.0f);
            
            if (DebugSettings.GrabberEnabled) {
                m_Grabber = new DebugGrabber(this);
            }

            // Each call adds one worker thread to the space's thread manager, so the physics
            // update runs on two extra threads.
            physicsSpace.Space.ThreadManager.AddThread();
            physicsSpace.Space.ThreadManager.AddThread();

            // 3D scene setup
            m_3dSceneRoot = new GameObject("3dSceneRoot", this);
            m_Camera = new FlyingCamera(m_3dSceneRoot);
            m_Camera.FarDistance = 170.0f;

            Game.RenderManager.ActiveCamera = m_Camera;
            m_Camera.SetPosition(new Vector3(3.608045f, 23.46848f, 56.10268f), -4.711003f, -34.59382f);

            // Ambient light
            var ambientLight = new GameObject("AmbientLight", m_3dSceneRoot);
            var ambientLightComponent = new AmbientLightComponent();
            ambientLightComponent.Color = new Vector4(0.3f, 0.3f, 0.3f, 1.0f);
            ambientLight.AddComponent(ambientLightComponent);

            // Directional light
            var directionalLight = new GameObject("DirectionalLight", m_3dSceneRoot);
            var directionalLightComponent = new DirectionalLightComponent();
            directionalLightComponent.Color = new Vector4(0.85f, 0.85f, 0.80f, 1.0f);
            directionalLightComponent.Direction = new Vector3(-0.5f, 0.5f, -0.5f);
            directionalLightComponent.ShadowsEnabled = true;
            directionalLight.AddComponent(directionalLightComponent);
            
            var skyCube = new SkyCubeComponent(m_3dSceneRoot);
            skyCube.CubeTexture = GetContentManager().Load<TextureCube>("Content/Textures/CubeMaps/Teide");

            var terrainModel = GetContentManager().Load<Model>("Content/Models/Test/Terrain1");
            var terrain = new ComponentWrapper<ModelComponent>(m_3dSceneRoot);
            terrain.Component.Material = Nearest<MaterialSetComponent>()["Dirt1"];
            terrain.Component.Model = terrainModel;

            // Physics body construct from model
            Vector3[] vertices;
            int[] indices;
            // Vertices and indices come from the same model used for drawing, so bodies collide
            // with the terrain that is shown.
            TriangleMesh.GetVerticesAndIndicesFromModel(terrainModel, out vertices, out indices);
            var terrainMesh = new StaticMesh(vertices, indices);
            m_Space.Add(terrainMesh);

            // We don't want any streaming after content has been loaded
            GC.Collect();
        }

        void HandleInput(InputContext inputContext) {
            // While another screen covers this one, or a transition is not complete (position
            // below 1), the camera stops taking input and no other keys are handled.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f) {
                m_Camera.Find<InputHandlerComponent>().IsActive = false;
                return;
            }
            // Enable input handling for camera since we're on top
            m_Camera.Find<InputHandlerComponent>().IsActive = true;
            // Exit from the game
            if (inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Buttons.Back)) {
                Game.Exit();
            }
            // Debug reload screen
            if (DebugSettings.AllowReload) {
                if (inputContext.IsSinglePress(Buttons.RightShoulder) || inputContext.IsSinglePress(Keys.F5)) {
                    // A new instance rebuilds the whole scene; its constructor registers it with
                    // the screen manager before the transition.
                    Game.ScreenManager.TransitionTo(new MassivePhysicsScreen(Game.ScreenManager));
                }
            }
            // Pause physics
            if (inputContext.IsSinglePress(Keys.P)) {
                var physicsSpace = Nearest<PhysicsSpaceComponent>();
                // Toggling IsActive pauses the physics, and OnUpdate checks the same flag, so
                // dropping pauses with it.
                physicsSpace.IsActive = !physicsSpace.IsActive;
            }
        }

        void OnUpdate(GameTime gameTime) {
            var physicsSpace = Nearest<PhysicsSpaceComponent>();
            // Because of this early return, m_FrameCount counts only frames where physics is
            // running.
            if (!physicsSpace.IsActive) {
                return;
            }

            m_FrameCount++;
            if (physicsSpace.IsActive && m_FrameCount % m_FramesPerDrop == 0) {
                for (var i = 0; i < m_ObjectsPerDrop; ++i) {
                    // Values above 0.65 make a barrel, so about 35% of drops are barrels and the
                    // rest are rocks.
                    if (RandomNumberBetween(0.0f, 1.0f) > 0.65f) {
                        AddBarrel();
                    } else {
                        AddRock();
                    }
                }
            }

            // Every 300 frames the schedule steps. Frames per drop halves from 4 to 2 to 1 at
            // frames 300 and 600. From frame 900 to 2100, objects per drop doubles from 1 to 32.
            // At 2400 to 3000 nothing changes, and at 3300 drops stop.
            if (m_FrameCount %300 == 0) {
                if (m_FramesPerDrop > 1) {
                    m_FramesPerDrop /= 2;
                } else {
                    if (m_FrameCount < 2400) {
                        m_ObjectsPerDrop *= 2;
                    }
                    if (m_FrameCount > 3120) {
                        m_ObjectsPerDrop = 0;
                    }
                }
            }
        }

        void AddBarrel() {
            var partSettings = new PartSettings("BarrelA");
            partSettings.Position = GetRandomPosition();
            var barrel = new BuildingParts.BarrelA(partSettings, m_3dSceneRoot, m_3dSceneRoot);
            // A tint of 0.8 in each color channel slightly darkens every dropped barrel.
            barrel.Find<InstancedModelComponent>().InstanceTint = new Vector4(0.8f, 0.8f, 0.8f, 1.0f);
        }

        void AddRock() {
            var rock = new ComponentWrapper<InstancedModelComponent>(m_3dSceneRoot);
            rock.Component.Model = GetContentManager().Load<Model>("Content/Models/Test/Rock");
            rock.Component.Material = Nearest<MaterialSetComponent>()["Rock1"];
            var rockPosition = GetRandomPosition();
            var radius = RandomNumberBetween(0.15f, 0.75f);

            // Scale the model
            rock.AddComponent(new PreTransformComponent(Matrix.CreateScale(radius)));

            // Add physics
            var rockEntity = new EntityComponent();
            // The mass is the radius squared: for example, radius 0.5 gives mass 0.25, so larger
            // rocks are heavier.
            rockEntity.Entity = new Sphere(rockPosition, radius, radius * radius);
            m_Space.Add(rockEntity.Entity);
            rock.AddComponent(rockEntity);
        }

        float RandomNumberBetween(float min, float max) {
            // NextDouble lies in [0, 1), so the result is in [min, max): for example, min 0.15,
            // max 0.75 and fraction 0.5 give 0.45.
            var fraction = (float)m_Random.NextDouble();
            var difference = max - min;        
            return min + difference * fraction;
        }

        Vector3 GetRandomPosition() {
            // Drops happen at a height of 50, over a 200 by 200 square centred on the origin.
            return new Vector3(RandomNumberBetween(-100.0f, 100.0f), 50.0f, RandomNumberBetween(-100.0f, 100.0f));
        }

        int m_FrameCount = 0;
        /// <summary>
        /// The drop schedule starts with one object every 4 frames, and OnUpdate changes these
        /// counts as frames pass.
        /// </summary>
        int m_FramesPerDrop = 4;
        int m_ObjectsPerDrop = 1;
        Random m_Random = new Random();
        Space m_Space;
        DebugGrabber m_Grabber;
        GameObject m_3dSceneRoot;
        FlyingCamera m_Camera;
        GameScreenComponent m_Screen;
    }
} // Demolition
