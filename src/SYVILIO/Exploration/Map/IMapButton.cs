namespace SYVILIO.Exploration.Map
{
    /// <summary>
    /// The logic behind a MapButton: when it can be pressed and what a press does.
    /// </summary>
    public interface IMapButton
    {
        bool ShouldBeInteractable();
        void OnClick();
    }
}
