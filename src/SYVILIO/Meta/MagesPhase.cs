namespace SYVILIO.Meta
{
    /// <summary>
    /// Progress of the mages story line.
    /// </summary>
    public enum MagesPhase
    {
        None,
        TalkedFirst
    }
}
