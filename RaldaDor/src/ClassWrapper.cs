/// <summary>
/// Holds one value of type T in a class, so references share it.
/// </summary>
public class ClassWrapper<T>
{
    public T Value;
}
