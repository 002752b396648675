/*
 * Relays the private Hit, Shoot, FootL and FootR handlers to one string-keyed callback, each
 * passing its own name. Subscribers set the callback, and OnReset clears it.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventReceiver : MonoBehaviour, IResettable
{
    public UnityAction<string> OnAnimationEvent;

    public void EmitAnimationEvent(string eventName)
    { 
        // With no subscriber the null-conditional call does nothing, so events fired before anyone
        // listens are dropped.
        OnAnimationEvent?.Invoke(eventName);
    }

    private void Hit()
    {
        EmitAnimationEvent("Hit");
    }
    
    private void Shoot()
    {
        EmitAnimationEvent("Shoot");
    }
    
    
    private void FootL()
    {
        EmitAnimationEvent("FootL");
    }
    
    private void FootR()
    {
        EmitAnimationEvent("FootR");
    }

    public void OnReset()
    {
        OnAnimationEvent = null;
    }
}
