// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData (Unity UI): the event arguments handed to the UI handler interfaces, written from the game's callers.
namespace UnityEngine.EventSystems
{
    /// <summary>Argument of select/deselect callbacks; the game only passes it along.</summary>
    public class BaseEventData
    {
    }

    /// <summary>Argument of pointer enter/exit callbacks; the game only passes it along.</summary>
    public class PointerEventData : BaseEventData
    {
    }
}
