/// <summary>
/// Holds a short as a reference-type field.
/// </summary>
internal class __boxed_System_Int16
{
    public short ClassMember;
};
