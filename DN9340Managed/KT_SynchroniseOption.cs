namespace DN9340Managed
{
    /// <summary>
    /// How a unit is synchronised when it goes online: set all values from the computer or
    /// get all values from the unit.
    /// </summary>
    public enum KT_SynchroniseOption
    {
        ID_SETALL,
        ID_GETALL
    }
}
