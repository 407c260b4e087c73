/// <summary>
/// Wraps a single short in a reference type with a writable field.
/// </summary>
internal class BoxedInt16
{
    public short Value;
};
