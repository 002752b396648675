// Stand-in for UnityEngine.Application (Unity engine): always playing; Quit sets EngineHost.QuitRequested.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public static bool isPlaying => true;

        public static void Quit() => EngineHost.QuitRequested = true;
    }
}
