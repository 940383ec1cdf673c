using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A named node of the game's object tree. It holds child objects and components; the game
    /// updates and draws only what hangs under its root.
    /// </summary>
    public class GameObject
    {
        #region Constructors

        public GameObject(string name)
        {
            Name = name;
            Children = new ChildCollection(this);
            Components = new ComponentCollection(this);
        }

        public GameObject(string name, GameObject parent)
            : this(name)
        {
            parent.Add(this);
        }

        #endregion

        #region Public Properties

        public string Name;

        public GameObject Parent
        {
            get { return m_Parent; }
        }

        /// <summary>
        /// Adding to this collection parents the child, as Add does.
        /// </summary>
        public Collection<GameObject> Children { get; private set; }

        /// <summary>
        /// Adding to this collection attaches the component, as AddComponent does.
        /// </summary>
        public Collection<FrameworkComponent> Components { get; private set; }

        /// <summary>
        /// The game that runs the tree this object hangs in; null while the object is detached.
        /// </summary>
        public FrameworkGame Game
        {
            get
            {
                GameObject root = this;
                while (root.m_Parent != null)
                {
                    root = root.m_Parent;
                }
                return root.m_Game;
            }
        }

        #endregion

        #region Public Methods

        public void Add(GameObject child)
        {
            Children.Add(child);
        }

        public void Remove(GameObject child)
        {
            Children.Remove(child);
        }

        /// <summary>
        /// Detaches this object from its parent.
        /// </summary>
        public void Remove()
        {
            if (m_Parent != null)
            {
                m_Parent.Remove(this);
            }
        }

        /// <summary>
        /// Detaches all children.
        /// </summary>
        public void Empty()
        {
            Children.Clear();
        }

        public void AddComponent(FrameworkComponent component)
        {
            Components.Add(component);
        }

        /// <summary>
        /// Returns this object's first component of type T (subclasses match), or null.
        /// </summary>
        public T Find<T>() where T : FrameworkComponent
        {
            for (int i = 0; i < Components.Count; i++)
            {
                T component = Components[i] as T;
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first T on this object, else on the nearest ancestor that has one.
        /// </summary>
        public T Nearest<T>() where T : FrameworkComponent
        {
            for (GameObject gameObject = this; gameObject != null; gameObject = gameObject.m_Parent)
            {
                T component = gameObject.Find<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to results every object at or under root that holds a T for which predicate is true.
        /// </summary>
        public static void FindAll<T>(List<GameObject> results, GameObject root, Func<FrameworkComponent, bool> predicate)
            where T : FrameworkComponent
        {
            for (int i = 0; i < root.Components.Count; i++)
            {
                if (root.Components[i] is T && predicate(root.Components[i]))
                {
                    results.Add(root);
                    break;
                }
            }
            for (int i = 0; i < root.Children.Count; i++)
            {
                FindAll<T>(results, root.Children[i], predicate);
            }
        }

        /// <summary>
        /// The nearest ContentManagerComponent's content manager, else the game's.
        /// </summary>
        public ContentManager GetContentManager()
        {
            ContentManagerComponent content = Nearest<ContentManagerComponent>();
            if (content != null)
            {
                return content.Content;
            }
            return Game.Content;
        }

        public void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(Name + ": " + message);
        }

        /// <summary>
        /// Disposes the children and the components.
        /// </summary>
        public virtual void Dispose()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                Children[i].Dispose();
            }
            for (int i = Components.Count - 1; i >= 0; i--)
            {
                Components[i].Dispose();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called by subclasses once their own setup is done.
        /// </summary>
        protected void FinishInitialization()
        {
        }

        /// <summary>
        /// Called once a frame, after input, while the object hangs under the game's root.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
        }

        #endregion

        #region Internal Methods

        internal void SetGame(FrameworkGame game)
        {
            m_Game = game;
        }

        internal void CallUpdate(GameTime gameTime)
        {
            Update(gameTime);
        }

        /// <summary>
        /// Adds this object and everything under it to results, parents first. With visibleOnly,
        /// subtrees hidden by a plain RenderableComponent are left out.
        /// </summary>
        internal void CollectTree(List<GameObject> results, bool visibleOnly)
        {
            if (visibleOnly)
            {
                for (int i = 0; i < Components.Count; i++)
                {
                    RenderableComponent renderable = Components[i] as RenderableComponent;
                    if (renderable != null && renderable.GetType() == typeof(RenderableComponent) && !renderable.Visible)
                    {
                        return;
                    }
                }
            }
            results.Add(this);
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].CollectTree(results, visibleOnly);
            }
        }

        #endregion

        #region Private Types

        private class ChildCollection : Collection<GameObject>
        {
            public ChildCollection(GameObject owner)
            {
                m_Owner = owner;
            }

            protected override void InsertItem(int index, GameObject item)
            {
                // Re-adding a child moves it to the end, so the index is taken after it left.
                item.Remove();
                item.m_Parent = m_Owner;
                base.InsertItem(Math.Min(index, Count), item);
            }

            protected override void RemoveItem(int index)
            {
                this[index].m_Parent = null;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (GameObject child in this)
                {
                    child.m_Parent = null;
                }
                base.ClearItems();
            }

            private GameObject m_Owner;
        }

        private class ComponentCollection : Collection<FrameworkComponent>
        {
            public ComponentCollection(GameObject owner)
            {
                m_Owner = owner;
            }

            protected override void InsertItem(int index, FrameworkComponent item)
            {
                base.InsertItem(index, item);
                item.Attach(m_Owner);
            }

            protected override void RemoveItem(int index)
            {
                this[index].Attach(null);
                base.RemoveItem(index);
            }

            private GameObject m_Owner;
        }

        #endregion

        #region Private Fields

        private FrameworkGame m_Game;
        private GameObject m_Parent;

        #endregion
    }
}
