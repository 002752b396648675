namespace SYVILIO.Combat
{
    /// <summary>
    /// Which side a faction fights on. Self is the player's own side, the same value as Player.
    /// Enum order matters: GetAllegiance takes the first allegiance that lists a faction.
    /// </summary>
    public enum Allegiance
    {
        Player,
        Self = Player,
        Enemy,
        Neutral
    }
}
