/// <summary>
/// An object that can be put back to its starting state for a new run.
/// </summary>
public interface IResettable {
    void Reset();
}
