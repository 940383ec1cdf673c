/*
 * Holds the root of the object tree and the managers that objects reach through GameObject.Game.
 * Each frame, UpdateFrame first gives input to active handlers, then runs component updates and
 * object updates in parent-first tree order. Draw clears the screen, draws the 3D stages, then
 * draws the screens over them. The tree is snapshotted before each pass. Objects that a handler or
 * update detaches are skipped for the rest of that pass.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The game that runs an object tree. Each frame it feeds the input to the active input
    /// handlers, then updates the objects and components, all under Root; then it draws the 3D
    /// stages and the screens.
    /// </summary>
    public class FrameworkGame : Game
    {
        public FrameworkGame()
        {
            m_Graphics = new GraphicsDeviceManager(this);
            // With an empty root, asset names carry their full path, such as
            // "GameFrameworkContent/Effects/BlurPost". ContentManagerComponent copies this root.
            Content.RootDirectory = "";
            Root = new GameObject("Root");
            // Only the root holds the game. GameObject.Game walks up to it, so any object attached
            // under Root reaches this game.
            Root.SetGame(this);
            Locator = new ComponentLocator(Root);
            Input = new InputContext();
            StorageManager = new StorageManager();
        }

        #region Public Properties

        public GameObject Root { get; private set; }

        public InputContext Input { get; private set; }

        public ComponentLocator Locator { get; private set; }

        public RenderManager RenderManager { get; private set; }

        public ScreenManager ScreenManager { get; private set; }

        public StorageManager StorageManager { get; private set; }

        /// <summary>
        /// The player who claimed the game at the title screen, or null.
        /// </summary>
        public PlayerIndex? PrimaryPlayer { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs one frame's input and updates with the given input states. Update passes the
        /// devices' real states; a test can pass made ones.
        /// </summary>
        public void UpdateFrame(GameTime gameTime, KeyboardState keyboard, MouseState mouse, GamePadState[] gamePads)
        {
            Input.Update(keyboard, mouse, gamePads);

            // The tree is copied into a list first so handlers can add or remove objects without
            // upsetting the walk. Objects added during this pass wait for the next collection.
            m_Objects.Clear();
            Root.CollectTree(m_Objects, false);
            for (int i = 0; i < m_Objects.Count; i++)
            {
                GameObject gameObject = m_Objects[i];
                // Checked for each component, so once a handler detaches this object or an
                // ancestor, its remaining handlers get no input this frame.
                for (int j = 0; j < gameObject.Components.Count && IsInTree(gameObject); j++)
                {
                    InputHandlerComponent handler = gameObject.Components[j] as InputHandlerComponent;
                    if (handler != null && handler.IsActive && handler.HandleInput != null)
                    {
                        handler.HandleInput(Input);
                    }
                }
            }

            // Collected again because handlers may have changed the tree, so objects they added
            // are updated in the same frame.
            m_Objects.Clear();
            Root.CollectTree(m_Objects, false);
            for (int i = 0; i < m_Objects.Count; i++)
            {
                GameObject gameObject = m_Objects[i];
                for (int j = 0; j < gameObject.Components.Count && IsInTree(gameObject); j++)
                {
                    gameObject.Components[j].Update(gameTime);
                }
                // Components run before the object's own Update. The check is repeated because one
                // of them may have detached the object.
                if (IsInTree(gameObject))
                {
                    gameObject.CallUpdate(gameTime);
                }
            }
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();
            // These two are made only after base.Initialize, so they are null until then. Draw
            // relies on both.
            RenderManager = new RenderManager(this);
            ScreenManager = new ScreenManager(this);
        }

        protected override void Update(GameTime gameTime)
        {
            // Index i becomes PlayerIndex One to Four. The same array is refilled and passed each
            // frame.
            for (int i = 0; i < m_GamePads.Length; i++)
            {
                m_GamePads[i] = GamePad.GetState((PlayerIndex)i);
            }
            UpdateFrame(gameTime, Keyboard.GetState(), Mouse.GetState(), m_GamePads);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            RenderManager.Draw(gameTime);
            ScreenManager.Draw(gameTime);
            base.Draw(gameTime);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks to the topmost ancestor and checks that it is Root, so a detached subtree gives
        /// false. The cost grows with the object's depth.
        /// </summary>
        private bool IsInTree(GameObject gameObject)
        {
            while (gameObject.Parent != null)
            {
                gameObject = gameObject.Parent;
            }
            return gameObject == Root;
        }

        #endregion

        #region Private Fields

        protected GraphicsDeviceManager m_Graphics;
        private GamePadState[] m_GamePads = new GamePadState[4];
        private List<GameObject> m_Objects = new List<GameObject>();

        #endregion
    }
}
