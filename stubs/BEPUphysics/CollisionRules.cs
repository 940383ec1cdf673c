// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;

namespace BEPUphysics.CollisionRuleManagement
{
    public enum CollisionRule
    {
        /// <summary>
        /// No rule of its own: leaves the decision to the other rules.
        /// </summary>
        Defer,
        Normal,
        /// <summary>
        /// No collision at all: the space never tests the pair.
        /// </summary>
        NoBroadPhase
    }

    public interface ICollisionRulesOwner
    {
        CollisionRules CollisionRules { get; }
    }

    /// <summary>
    /// Which pairs collide. A rule for a specific pair wins over the personal rules; otherwise a
    /// personal NoBroadPhase on either side keeps the pair apart.
    /// </summary>
    public class CollisionRules
    {
        public CollisionRule Personal { get; set; }

        public static void AddRule(ICollisionRulesOwner ownerA, ICollisionRulesOwner ownerB, CollisionRule rule)
        {
            CollisionRules a = ownerA.CollisionRules;
            if (a.m_Specific == null)
            {
                a.m_Specific = new Dictionary<CollisionRules, CollisionRule>();
            }
            a.m_Specific[ownerB.CollisionRules] = rule;
        }

        internal static bool AllowsCollision(CollisionRules a, CollisionRules b)
        {
            CollisionRule rule = a.Specific(b);
            if (rule == CollisionRule.Defer)
            {
                rule = b.Specific(a);
            }
            if (rule == CollisionRule.Defer)
            {
                return a.Personal != CollisionRule.NoBroadPhase && b.Personal != CollisionRule.NoBroadPhase;
            }
            return rule != CollisionRule.NoBroadPhase;
        }

        private CollisionRule Specific(CollisionRules other)
        {
            CollisionRule rule;
            return m_Specific != null && m_Specific.TryGetValue(other, out rule) ? rule : CollisionRule.Defer;
        }

        private Dictionary<CollisionRules, CollisionRule> m_Specific;
    }
}
