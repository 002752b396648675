namespace SYVILIO.Meta
{
    /// <summary>
    /// Implemented by components of a content scene; GameSessionManager calls Ready once the scene
    /// and the master scene are both loaded.
    /// </summary>
    public interface IGameSessionCallbacks
    {
        void Ready();
    }
}
