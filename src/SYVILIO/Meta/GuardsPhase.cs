namespace SYVILIO.Meta
{
    /// <summary>
    /// Progress of the guards story line. TalkedToGuards names the same step as TalkedFirst.
    /// </summary>
    public enum GuardsPhase
    {
        None,
        TalkedFirst,
        TalkedToGuards = TalkedFirst
    }
}
