namespace SYVILIO.Meta
{
    /// <summary>
    /// An entry SYVILIODatabase looks up by id.
    /// </summary>
    public interface IDatabaseEntry
    {
        string id { get; }
    }
}
