namespace SYVILIO.Meta
{
    /// <summary>
    /// Progress of the Thymeria story line.
    /// </summary>
    public enum ThymeriaPhase
    {
        None,
        TalkedFirst
    }
}
