/*
 * Keeps a per-character clock whose speed is the product of this object's multiplier list and a
 * static list shared by all instances. Update advances time and unscaledTime by the scaled deltas.
 * The wait coroutines add up scaled time until the target is reached. PauseCoroutine feeds a curve
 * value into one list each frame, removing the previous frame's factor before applying the next.
 */
using System.Collections;
using UnityEngine;

public class CharacterTime : MonoBehaviour, IResettable
{
    public static ModifierList globalCharacterTimeMultiplier { get; private set; } = new ModifierList();
    public ModifierList characterTimeMultiplier { get; private set; } = new ModifierList();

    public float time { get; private set; } = 0;
    public float unscaledTime { get; private set; } = 0;

    /// <summary>
    /// The default curve goes from 0 to 1, so a pause starts frozen and eases back to full speed by
    /// its end.
    /// </summary>
    [SerializeField] private AnimationCurve defaultPauseCurve = AnimationCurve.Linear(0, 0, 1, 1);

    public float fixedDeltaTime => Time.fixedDeltaTime * multiplier;
    public float deltaTime => Time.deltaTime * multiplier;
    public float unscaledDeltaTime => Time.unscaledDeltaTime * multiplier;
    public float fixedUnscaledDeltaTime => Time.fixedUnscaledDeltaTime * multiplier;

    /// <summary>
    /// For example, a local value of 0.5 and a global value of 2 give a product of 1, so the scaled
    /// deltas match the engine's.
    /// </summary>
    public float multiplier => characterTimeMultiplier.GetValue() * globalCharacterTimeMultiplier.GetValue();

    public float localMultiplier => characterTimeMultiplier.GetValue();


    void IResettable.OnReset()
    {
        // Only the local list is cleared; the static global list is shared with other instances
        // and left as it is.
        characterTimeMultiplier.Clear();
        time = 0f;
        unscaledTime = 0f;
    }

    private void Update()
    {
        time += deltaTime;
        unscaledTime += unscaledDeltaTime;
    }

    public static IEnumerator WaitForSecondsGlobalCoroutine(float seconds)
    {
        float elapsed = 0;
        while (elapsed < seconds)
        {
            yield return null;
            // Only the global factor is used here, so this static wait ignores every instance's
            // local list.
            elapsed += globalCharacterTimeMultiplier.GetValue() * Time.deltaTime;
        }
    }
    
    public IEnumerator WaitForSecondsCoroutine(float seconds)
    {
        float elapsed = 0;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += deltaTime;
        }
    }

    public void Pause(float pauseTime)
    {
        Pause(pauseTime, defaultPauseCurve);
    }
    
    public void Pause(float pauseTime, AnimationCurve curve)
    {
        StartCoroutine(PauseCoroutine(pauseTime, curve));
    }

    public IEnumerator PauseCoroutine(float pauseTime, AnimationCurve pauseCurve, bool global = false)
    {
        var multiplierList = global ? globalCharacterTimeMultiplier : characterTimeMultiplier;
        var startTime = Time.unscaledTime;
        // A value of -1 marks that no factor has been applied yet, so the first pass skips the
        // undo.
        var lastMultiplier = -1f;
        while (Time.unscaledTime - startTime < pauseTime)
        {
            if (lastMultiplier >= 0)
            { 
                multiplierList.UnmultiplyMultiplier(lastMultiplier);
            }
            // Progress is measured in unscaled time, so the pause length is not stretched by the
            // factor it sets; for example, 0.25 s into a 0.5 s pause evaluates the curve at 0.5.
            lastMultiplier = pauseCurve.Evaluate((Time.unscaledTime - startTime) / pauseTime);
            multiplierList.MultiplyMultiplier(lastMultiplier);
            yield return null;
        }
        // Removes the last applied factor once the time is up, so the list goes back to its value
        // before the pause.
        if (lastMultiplier >= 0)
        { 
            multiplierList.UnmultiplyMultiplier(lastMultiplier);
        }
    }
}
