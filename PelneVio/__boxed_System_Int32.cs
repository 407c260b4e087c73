using PelneVio;

/// <summary>
/// Holds an int as a reference-type field.
/// </summary>
internal class __boxed_System_Int32
{
    public int ClassMember;
};
