/// <summary>
/// A value with a use count, e.g. an ambience played by several callers at once.
/// </summary>
public class ValueCount<T>
{
    public T value;
    private int _count;

    public ValueCount(T value, int count)
    {
        this.value = value;
        _count = count;
    }

    public void Add()
    {
        _count++;
    }

    public void Remove()
    {
        _count--;
    }

    public bool IsEmpty()
    {
        return _count <= 0;
    }
}
