using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Holds the screens and popups under the game's root, runs their transitions and draws the
    /// 2D tree. A screen that transitions off is taken out of the tree once its position reaches
    /// 0; the new screen starts its transition on after that, so that a shared FadeLayer fades
    /// to black and back. Popups transition on and off each on their own, over the screens.
    /// </summary>
    public class ScreenManager
    {
        public ScreenManager(FrameworkGame game)
        {
            Screens = new GameObject("Screens", game.Root);
            FadeLayer = new FadeLayer(game.Root);
            Popups = new GameObject("Popups", game.Root);
            Screens.AddComponent(new UpdateableComponent(UpdateTransitions));
            m_SpriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        #region Public Properties

        /// <summary>
        /// Root of the screens; a screen adds itself here in its constructor.
        /// </summary>
        public GameObject Screens { get; private set; }

        /// <summary>
        /// Root of the popups, drawn over the fade layer.
        /// </summary>
        public GameObject Popups { get; private set; }

        public FadeLayer FadeLayer { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Transitions every other screen off and this one on.
        /// </summary>
        public void TransitionTo(GameObject screen)
        {
            foreach (GameObject other in Screens.Children)
            {
                GameScreenComponent otherScreen = other.Find<GameScreenComponent>();
                if (other != screen && otherScreen != null)
                {
                    otherScreen.TransitionState = ScreenTransitionState.Off;
                }
            }
            if (screen.Parent != Screens)
            {
                Screens.Add(screen);
            }
            screen.Find<GameScreenComponent>().TransitionState = ScreenTransitionState.On;
        }

        /// <summary>
        /// Puts the popup on top of the popups, if it is not in the tree, and transitions it on.
        /// </summary>
        public void TransitionPopupOn(GameObject popup)
        {
            if (popup.Parent != Popups)
            {
                Popups.Add(popup);
            }
            popup.Find<GameScreenComponent>().TransitionState = ScreenTransitionState.On;
        }

        /// <summary>
        /// Transitions the popup off; one that is already at position 0 leaves the tree at once.
        /// </summary>
        public void TransitionPopupOff(GameObject popup)
        {
            GameScreenComponent screen = popup.Find<GameScreenComponent>();
            screen.TransitionState = ScreenTransitionState.Off;
            if (popup.Parent == Popups && screen.TransitionPosition <= 0)
            {
                RemoveScreen(popup, screen);
            }
        }

        /// <summary>
        /// Draws the screens, the fade layer and the popups: sprites, texts and button texts in
        /// tree order, leaving out what is not visible.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            m_Objects.Clear();
            Screens.CollectTree(m_Objects, true);
            FadeLayer.CollectTree(m_Objects, true);
            Popups.CollectTree(m_Objects, true);

            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (GameObject gameObject in m_Objects)
            {
                foreach (FrameworkComponent component in gameObject.Components)
                {
                    RenderableComponent renderable = component as RenderableComponent;
                    if (renderable == null || !renderable.Visible)
                    {
                        continue;
                    }
                    if (renderable is SpriteComponent)
                    {
                        ((SpriteComponent)renderable).Draw(m_SpriteBatch);
                    }
                    else if (renderable is TextComponent)
                    {
                        ((TextComponent)renderable).Draw(m_SpriteBatch);
                    }
                }
                if (gameObject is ButtonText)
                {
                    ((ButtonText)gameObject).Draw(m_SpriteBatch);
                }
            }
            m_SpriteBatch.End();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The top-most popup that is on or, with none, the top-most screen that is on.
        /// </summary>
        internal GameObject GetTop()
        {
            return GetTop(Popups) ?? GetTop(Screens);
        }

        #endregion

        #region Private Methods

        private static GameObject GetTop(GameObject root)
        {
            for (int i = root.Children.Count - 1; i >= 0; i--)
            {
                GameScreenComponent screen = root.Children[i].Find<GameScreenComponent>();
                if (screen != null && screen.TransitionState == ScreenTransitionState.On)
                {
                    return root.Children[i];
                }
            }
            return null;
        }

        private static float GetStep(float seconds, float transitionTime)
        {
            return transitionTime > 0 ? seconds / transitionTime : 1;
        }

        private void RemoveScreen(GameObject gameObject, GameScreenComponent screen)
        {
            gameObject.Remove();
            if (!screen.PreserveOnRemoval)
            {
                gameObject.Dispose();
            }
        }

        /// <summary>
        /// Moves each transition by the frame's time; screens transition on only once no screen
        /// is still transitioning off.
        /// </summary>
        private void UpdateTransitions(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (GameObject root in new[] { Screens, Popups })
            {
                bool leaving = false;
                for (int i = root.Children.Count - 1; i >= 0; i--)
                {
                    GameObject child = root.Children[i];
                    GameScreenComponent screen = child.Find<GameScreenComponent>();
                    if (screen == null || screen.TransitionState != ScreenTransitionState.Off)
                    {
                        continue;
                    }
                    screen.Step(-GetStep(seconds, screen.TransitionOffTime));
                    if (screen.TransitionPosition <= 0)
                    {
                        RemoveScreen(child, screen);
                    }
                    else
                    {
                        leaving = root == Screens;
                    }
                }
                for (int i = 0; i < root.Children.Count && !leaving; i++)
                {
                    GameScreenComponent screen = root.Children[i].Find<GameScreenComponent>();
                    if (screen != null && screen.TransitionState == ScreenTransitionState.On)
                    {
                        screen.Step(GetStep(seconds, screen.TransitionOnTime));
                    }
                }
            }
        }

        #endregion

        #region Private Fields

        private List<GameObject> m_Objects = new List<GameObject>();
        private SpriteBatch m_SpriteBatch;

        #endregion
    }
}
