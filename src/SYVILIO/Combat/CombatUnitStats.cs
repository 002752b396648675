namespace SYVILIO.Combat
{
    /// <summary>
    /// The stats a combat unit acts on, built from its meta unit. Speed and move are modifiable
    /// through the actor's upgrade hub.
    /// </summary>
    public class CombatUnitStats
    {
        public ModifiedFloat speed;
        public ModifiedFloat move;
        public int level;
    }
}
