namespace DN9340Managed
{
    /// <summary>
    /// Marker interfaces of the model's unit, channel and EQ section classes; the classes
    /// carry their members themselves.
    /// </summary>
    public interface IDN9340
    {
    }

    public interface IDN9340Channel
    {
    }

    public interface IDN9340FilterEQ
    {
    }

    public interface IDN9340ParametricEQ
    {
    }

    public interface IDN9340DynamicEQ
    {
    }
}
