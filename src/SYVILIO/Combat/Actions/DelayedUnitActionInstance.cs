namespace SYVILIO.Combat.Actions
{
    /// <summary>
    /// An action waiting in the turn order. It fills its own ATB meter at the action's speed and
    /// resolves when its turn comes.
    /// </summary>
    public class DelayedUnitActionInstance
    {
        public UnitActionInstance action;
        public int speed;
        public float atbMeter;

        public override string ToString()
        {
            return $"{action.unitAction.ability.name} of {action.executor}";
        }
    }
}
