/// <summary>
/// Pool contract: GetItem hands out a T, ReturnItem takes it back.
/// </summary>
public interface IBasePoolInterface<T>
{
    T GetItem();
    void ReturnItem(T item);
}
