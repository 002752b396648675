using UnityEngine;

/// <summary>
/// Logging with any Unity object as context, gated by the same verbosity as Logger.
/// </summary>
public static class LogExtension
{
    public static void LogVerbose(this Object context, string message)
    {
        if (Logger.verbosity >= 1) Debug.Log(message, context);
    }

    public static void LogVerbose2(this Object context, string message)
    {
        if (Logger.verbosity >= 2) Debug.Log(message, context);
    }

    /// <summary>
    /// Warnings print at every verbosity level.
    /// </summary>
    public static void LogWarning(this Object context, string message)
    {
        Debug.LogWarning(message, context);
    }
}
