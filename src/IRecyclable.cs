/// <summary>
/// A pooled object: DoRecycle when it goes back to its pool, DoReuse when it comes out again.
/// </summary>
public interface IRecyclable {
    void DoRecycle();
    void DoReuse();
}
