namespace SYVILIO.Exploration
{
    /// <summary>
    /// What a dialogue actor repeats while on stage.
    /// </summary>
    public enum ActionType
    {
        None,
        Emote,
        Talk
    }
}
