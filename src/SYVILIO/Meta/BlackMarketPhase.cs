namespace SYVILIO.Meta
{
    /// <summary>
    /// Progress of the black market story line.
    /// </summary>
    public enum BlackMarketPhase
    {
        None,
        TalkedFirst
    }
}
