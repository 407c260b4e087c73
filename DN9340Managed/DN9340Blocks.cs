/*
 * Enumerations of selectable modes: memory kind, filter shape, parametric and graphic EQ curve
 * types, graphic and filter display modes, and dynamic types. Every enum here except
 * DN9340_DynamicType starts at zero and counts up by one.
 */
namespace DN9340Managed
{
    public enum DN9340_MemoryType
    {
        User = 0x00,
        Preset
    }
    public enum DN9340_FilterType
    {
        Notch = 0x00,
        LPF,
        HPF,
        HiShelf,
        LoShelf
    }
    public enum DN9340_ParametricType
    {
        Proportional = 0x00,
        Constant,
        Symetrical
    }

    public enum DN9340_GraphicEQ_Type
    {
        Proportional_Graphic = 0x00,
        Constant_Graphic,
        Symetrical_Graphic,
        DN360_Graphic,
        DN27_Graphic
    }

    public enum DN9340_GraphicEQ_Display
    {
        Fader = 0x00,
        GraphicCurve
    }

    public enum DN9340_FilterDisplay
    {
        Curve = 0,
        Active,
        Individual
    }
    /// <summary>
    /// The dynamic types available.
    /// </summary>
    public enum DN9340_DynamicType
    {
        Lo6 = 0xC5,
        Hi6 = 0xC6,
        Lo12 = 0xC7,
        /// <summary>
        /// Implicitly 0xC8, one past Lo12, so changing Lo12's value moves Hi12 too.
        /// </summary>
        Hi12
    }
}
