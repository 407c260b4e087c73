/*
 * Wraps a single int in a reference type with a writable field.
 */
using PelneVio;

internal class BoxedInt32
{
    public int Value;
};
