namespace Demolition
{
    /// <summary>
    /// What a life's projectile carries. LivesDisplay loads its icons in this order.
    /// </summary>
    public enum EquipmentType
    {
        Normal,
        Explosive,
        Jamming
    }
}
