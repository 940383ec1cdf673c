/*
 * Places a particle system in the game-object tree, either built by reflection from the parent's
 * Game and content manager or supplied ready-made.
 */
using Microsoft.Xna.Framework;
using TalneTix.Particle3DSample;
using System;
using System.Reflection;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Wraps a particle system.
    /// </summary>
    /// <typeparam name="T">Must be a type of ParticleSystem.</typeparam>
    public class ParticleSystemWrapper<T>
        : GameObject
        where T : ParticleSystem
    {
        #region PROPERTIES
        public T System { get; set; }
        #endregion //PROPERTIES
        #region CONSTRUCTION
        public ParticleSystemWrapper(string name, GameObject parent)
            : base(name, parent)
        {
            Type type = typeof(T);
            // T needs a public constructor taking (Game, ContentManager); otherwise GetConstructor
            // returns null and the Invoke call throws.
            this.System = (T)type.GetConstructor(new Type[] { typeof(Game), typeof(Microsoft.Xna.Framework.Content.ContentManager) }).Invoke(new Object[] { parent.Game, parent.GetContentManager() });

            // In both constructors, System is assigned before FinishInitialization runs.
            this.FinishInitialization();
        }

        public ParticleSystemWrapper(string name, GameObject parent, T particleSystem)
            : base(name, parent)
        {
            this.System = particleSystem;

            this.FinishInitialization();
        }
        #endregion //CONSTRUCTION
    }
}
