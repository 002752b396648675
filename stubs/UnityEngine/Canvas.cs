// Stand-in for UnityEngine.Canvas (Unity engine): the root of a UI hierarchy; only its enabled flag (from Behaviour) is used, written from the game's callers.
namespace UnityEngine
{
    /// <summary>Disabling it hides the UI below it; the game only toggles <c>enabled</c>.</summary>
    public class Canvas : Behaviour
    {
    }
}
