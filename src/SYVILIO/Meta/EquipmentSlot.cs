/*
 * Names the five slots that equipment can be placed in.
 */
namespace SYVILIO.Meta
{
    public enum EquipmentSlot
    {
        RightHand,
        LeftHand,
        Armor,
        Accessory1,
        Accessory2
    }
}
