/*
 * Creates a child object that attaches one component of type T, either a new one or one passed in,
 * and exposes it typed as Component.
 */
namespace TalneTix.GameFramework
{
    /// <summary>
    /// A child object that holds one component of type T.
    /// </summary>
    public class ComponentWrapper<T> : GameObject where T : FrameworkComponent, new()
    {
        public ComponentWrapper(GameObject parent)
            : this(typeof(T).Name, parent)
        {
        }

        public ComponentWrapper(string name, GameObject parent)
            : base(name, parent)
        {
            Component = new T();
            AddComponent(Component);
        }

        /// <summary>
        /// The name comes from T, not from the passed component's runtime type.
        /// </summary>
        public ComponentWrapper(GameObject parent, T component)
            : base(typeof(T).Name, parent)
        {
            Component = component;
            AddComponent(Component);
        }

        public T Component { get; private set; }
    }
}
