/*
 * Real-time coroutine wait that can be yielded again: the deadline is set on the first check and
 * cleared once reached.
 */
using UnityEngine;

public class ResettableWaitForSecondsRealtime : CustomYieldInstruction
{
    public float waitTime { get; set; }

    float m_WaitUntilTime = -1;

    public override bool keepWaiting
    {
        get
        {
            // With waitTime 2 first checked at t=10 it waits until t=12; ResetMe restarts the
            // count.
            if (m_WaitUntilTime < 0)
                m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
            bool keepWaiting = Time.realtimeSinceStartup < m_WaitUntilTime;
            if (!keepWaiting)
                m_WaitUntilTime = -1;
            return keepWaiting;
        }
    }

    public ResettableWaitForSecondsRealtime(float time) { waitTime = time; }
    public void ResetMe() { m_WaitUntilTime = -1f; }
}
