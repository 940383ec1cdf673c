namespace TalneTix.GameFramework
{
    /// <summary>
    /// User data kept in a physics entity's Tag or in its collision information's Tag.
    /// </summary>
    public class EntityTag
    {
        /// <summary>
        /// The component that links the entity to its object.
        /// </summary>
        public EntityComponent Owner { get; set; }

        public bool IgnoredByCamera { get; set; }

        /// <summary>
        /// Ray casts of the path predictor pass through entries so tagged.
        /// </summary>
        public bool NotTargetable { get; set; }
    }
}
