// Stand-in for Unity.Cinemachine.CinemachineVirtualCameraBase (Cinemachine package): a camera component switched on and off by the game, written from the game's callers.
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>
    /// Only enabled is used: an enabled camera takes over the view from the lower-priority one.
    /// Not abstract here (unlike the package) so the start program can add it as a component.
    /// </summary>
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
    }
}
