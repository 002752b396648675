namespace SYVILIO.Meta
{
    /// <summary>
    /// What an equippable item is; weapons and shields go in the hands.
    /// </summary>
    public enum EquipmentType
    {
        Weapon,
        Shield,
        Armor,
        Accessory
    }
}
