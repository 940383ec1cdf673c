/*
 * Stress-tests instanced rendering. The screen builds a lit 3D scene with a flying camera, a
 * physics space, a material set and a concrete floor, then scatters 1000 randomly placed, scaled
 * and tinted copies of one model. Space or the right shoulder button adds 100 more, an on-screen
 * counter shows the running total, and Escape or Back exits the game. Every instance shares the
 * Material and Model fetched for its batch and differs only by tint and pre-transform.
 */
using System;
using System.Linq;
using BEPUphysics.Collidables;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class InstancingTestScreen : GameObject
    {
        /// <summary>
        /// Running total of instances added, shown by m_Text.
        /// </summary>
        private Int32 m_InstanceCount = 0;
        private GameObject m_3dSceneRoot;
        private GameScreenComponent m_Screen;
        private Random m_Random;
        private TextComponent m_Text;

        public InstancingTestScreen(ScreenManager screenManager)
            : base( "TestScreen" )
        {
            m_Random = new Random();

            screenManager.Screens.Add(this);
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 1.0f;
            m_Screen.TransitionOffTime = 1.0f;
            m_Screen.OnTransitionChanged = Game.ScreenManager.FadeLayer.OnTransitionChanged;
            AddComponent( m_Screen );

            InputHandlerComponent inputHandler = new InputHandlerComponent();
            inputHandler.HandleInput = HandleInput;
            AddComponent( inputHandler );

            UpdateableComponent updateable = new UpdateableComponent();
            updateable.OnUpdate = OnUpdate;
            AddComponent( updateable );

            m_Text = new TextComponent( 20 );
            m_Text.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            // Placeholder text that AddInstances replaces with the count; halving Size shrinks the
            // counter.
            m_Text.TextBuilder.Append("Test");
            m_Text.Size /= 2;
            m_Text.Position = new Vector2( 0.05f, 0.9f );
            AddComponent( m_Text );

            m_3dSceneRoot = new GameObject( "3dSceneRoot", this );
            PhysicsSpaceComponent physicsSpace = new PhysicsSpaceComponent();
            AddComponent( physicsSpace );
            // Must exist before AddInstances runs, because AddInstances fetches the Dirt1 material
            // from it through Nearest.
            AddComponent( new MaterialSetComponent( this, "Content\\Materials\\Materials.xml" ) );

            FlyingCamera camera = new FlyingCamera( m_3dSceneRoot );
            Game.RenderManager.ActiveCamera = camera;

            DirectionalLightComponent directionalLight = new DirectionalLightComponent();
            directionalLight.Direction = new Vector3(0.5f, 0.5f, 0.5f);
            directionalLight.Color = new Vector4 (1.0f, 1.0f, 1.0f, 1.0f);
            m_3dSceneRoot.AddComponent( directionalLight );

            AmbientLightComponent ambientLight = new AmbientLightComponent();
            ambientLight.Color = new Vector4(0.2f, 0.2f, 0.2f, 1.0f);
            m_3dSceneRoot.AddComponent( ambientLight );

            new ConcreteFloor( m_3dSceneRoot );

            AddInstances( 1000 );
        }

        private void OnUpdate(GameTime gameTime)
        {
        }

        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored until this screen is on top and has fully transitioned on, with
            // TransitionPosition reaching 1.
            if (m_Screen.IsOnTop == false || m_Screen.TransitionPosition < 1.0f)
            {
                return;
            }

            if (inputContext.IsSinglePress(Buttons.Back) || inputContext.IsSinglePress(Keys.Escape))
            {
                Game.Exit();
            }

            if (inputContext.IsSinglePress(Keys.Space) || inputContext.IsSinglePress(Buttons.RightShoulder))
            {
                AddInstances(100);
            }
        }

        private void AddInstances(Int32 count)
        {
            m_InstanceCount += count;
            // Clearing the builder before writing the new total replaces the text instead of
            // appending to it.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Concat(m_InstanceCount);

            // Fetched once per batch and shared by every instance created in the loop.
            Material material = Nearest<MaterialSetComponent>()["Dirt1"];
            Model model = GetContentManager().Load<Model>("Content/Models/PathDot");

            for (Int32 i = 0; i < count; i++)
            {
                Vector3 position = new Vector3( RandomBetween(-15.0f, 15.0f), RandomBetween(0.0f, 15.0f), RandomBetween(-15.0f, 15.0f) );
                // Summing two draws gives a scale in [0.1, 2.0) that clusters around 1.05 instead
                // of being uniform.
                Single scale = RandomBetween(0.05f, 1.0f) + RandomBetween(0.05f, 1.0f);

                Vector4 tintColor = new Vector4( RandomBetween( 0.0f, 1.0f ), RandomBetween( 0.0f, 1.0f ), RandomBetween( 0.0f, 1.0f ), 1.0f );

                // Each instance is its own child object of the scene root, wrapping one
                // InstancedModelComponent.
                ComponentWrapper<InstancedModelComponent> child = new ComponentWrapper<InstancedModelComponent>(m_3dSceneRoot);
                child.Component.Material = material;
                child.Component.Model = model;
                child.Component.InstanceTint = tintColor;
                // XNA multiplies row vectors left to right, so each instance is scaled about its
                // origin and then moved; a scale of 2 at (3,0,0) still sits at x = 3.
                child.AddComponent( new PreTransformComponent(Matrix.CreateScale(scale) * Matrix.CreateTranslation(position)) );
            }
        }

        /// <summary>
        /// Maps NextDouble's [0,1) onto [min,max): for -15 and 15, a draw of 0.25 gives 0.25*30-15
        /// = -7.5.
        /// </summary>
        private Single RandomBetween(Single min, Single max)
        {
            Double value = m_Random.NextDouble();
            value *= (max - min);
            value += min;
            return (Single)value;
        }


    }
}
