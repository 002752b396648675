using UnityEngine;

/// <summary>
/// Verbosity-gated logging through UnityEngine.Debug. The level is shared by every logger: 0 (the
/// default) prints only errors, and the start program's --verbose N raises it, so v1, v2 and v3
/// are on at levels 1, 2 and 3 and above.
/// </summary>
public class Logger
{
    public static int verbosity = 0;

    private readonly UnityEngine.Object _context;
    private readonly string _name;

    public bool v1 => verbosity >= 1;
    public bool v2 => verbosity >= 2;
    public bool v3 => verbosity >= 3;

    /// <summary>
    /// Messages are prefixed with the name, or with the context's name when no name is given.
    /// </summary>
    public Logger(UnityEngine.Object context, string name = null)
    {
        _context = context;
        _name = name;
    }

    public void LogVerbose(string message)
    {
        if (v1) Debug.Log(Prefix() + message, _context);
    }

    public void LogVerbose2(string message)
    {
        if (v2) Debug.Log(Prefix() + message, _context);
    }

    public void LogVerbose3(string message)
    {
        if (v3) Debug.Log(Prefix() + message, _context);
    }

    /// <summary>
    /// Errors print at every verbosity level.
    /// </summary>
    public void LogError(string message)
    {
        Debug.LogError(Prefix() + message, _context);
    }

    public static void LogVerbose(string message, UnityEngine.Object context)
    {
        if (verbosity >= 1) Debug.Log(message, context);
    }

    private string Prefix()
    {
        // The context's name is read at log time, since objects are often renamed after Awake.
        string name = _name ?? (_context != null ? _context.name : null);
        return name == null ? string.Empty : $"[{name}] ";
    }
}
