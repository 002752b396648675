namespace SYVILIO.Combat
{
    /// <summary>
    /// Which of the unit's two jobs an action submenu lists the abilities of.
    /// </summary>
    public enum ActionSubmenuMode
    {
        PrimaryJob,
        SecondaryJob
    }
}
