namespace DN9340_UI.AutoSoloPage
{
    /// <summary>
    /// The consoles a channel's solo source can come from. The value is the index into the
    /// CKT_AutoSolo_Common tables, so the order must match them.
    /// </summary>
    public enum CKT_AUTOSOLOCONSOLETYPES
    {
        ID_H1000 = 0,
        ID_GENERIC = 1
    }
}
