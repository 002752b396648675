namespace SYVILIO.Meta
{
    /// <summary>
    /// Marks a data part of an Item; items find their parts by type.
    /// </summary>
    public interface IItemComponent
    {
    }
}
