/*
 * Spins an object at a constant Euler rate in degrees per second. The clock comes from the
 * character time source when one is set, otherwise from global time, scaled or unscaled per flag.
 * Without a Rigidbody2D it turns the transform each frame; with one it turns the body in
 * FixedUpdate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb;
    [SerializeField] CharacterTime characterTime;
    [SerializeField] bool useUnscaledTime;
    public Vector3 rotation = Vector3.zero;

    private void OnValidate()
    {
        this.Autofill(ref rb, true, AutofillMode.LookInParents);
        this.Autofill(ref characterTime, true, AutofillMode.LookInParents);
    }

    private void Update()
    {
        if (rb == null)
        {
            float deltaTime = characterTime == null ? (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) : (useUnscaledTime ? characterTime.unscaledDeltaTime : characterTime.deltaTime);
            transform.rotation *= Quaternion.Euler(rotation * deltaTime);
        }
    }

    private void FixedUpdate()
    {
        if (rb != null)
        {
            float fixedDeltaTime = characterTime == null ? (useUnscaledTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) : (useUnscaledTime ? characterTime.fixedUnscaledDeltaTime : characterTime.fixedDeltaTime);
            // Only the z rate applies to the 2D body.
            rb.MoveRotation(rb.rotation + rotation.z * fixedDeltaTime);
        }
    }
}
