/// <summary>
/// A part of a pooled object that returns to its initial state when the pool frees the object.
/// </summary>
public interface IResettable
{
    void OnReset();
}
