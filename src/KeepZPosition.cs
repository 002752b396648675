/*
 * Captures world Z in Awake, then re-applies it each LateUpdate after other movement.
 */
using UnityEngine;

public class KeepZPosition : MonoBehaviour
{
    private float z;

    private void Awake()
    {
        z = transform.position.z;
    }

    private void LateUpdate()
    {
        var pos = transform.position;
        pos.z = z;
        transform.position = pos;
    }
}
