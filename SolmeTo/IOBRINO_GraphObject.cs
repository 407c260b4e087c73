/*
 * Declares the COM interface through which managed code drives a graph control. Its members set,
 * add, remove or read filter, parametric, graphic and dynamics values per channel, and a few set
 * display state. Because it is a ComImport interface it has no managed body: a COM object for the
 * control is cast to it, and each call goes straight to the control. No managed code checks
 * channels, indexes or values first, so any range rule lives inside the control. The two counters
 * and the selection reader return their results only through ref parameters.
 */
namespace SolmeTo
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Every method here is an InternalCall routed through COM by its DispId. The DispId and the
    /// marshalling of each argument must match the control's type library, or calls will reach the
    /// wrong member or pass misread values.
    /// </summary>
    [GuidAttribute("F909EEDC-CC1C-4C57-8E5A-FE1BC8256F1F")]
    [ComImport]
    [TypeLibTypeAttribute(((short)(0x10C0)))]
    public interface IOBRINO_GraphObject
    {
        
        /// <summary>
        /// The first four members use DispIds from 0x60010000 upward, while the rest start at 1.
        /// Each id is fixed by the control, so they cannot be renumbered to make them consecutive.
        /// </summary>
        [DispIdAttribute(0x60010000)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetGraphicLevel([In()] [MarshalAs(UnmanagedType.I2)] short Channel, [In()] [MarshalAs(UnmanagedType.I2)] short GraphicIndex, [In()] [MarshalAs(UnmanagedType.R4)] float GraphicLevel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// Channel and ParametricIndex are marshalled as 16-bit I2 values, so they must lie between
        /// -32768 and 32767. The value goes as a 32-bit R4 float.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(0x60010001)]
        void SetParametricLevel([In()] [MarshalAs(UnmanagedType.I2)] short Channel, [In()] [MarshalAs(UnmanagedType.I2)] short ParametricIndex, [In()] [MarshalAs(UnmanagedType.R4)] float ParametricLevel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(0x60010002)]
        void SetParametricFrequency([In()] [MarshalAs(UnmanagedType.I2)] short Channel, [In()] [MarshalAs(UnmanagedType.I2)] short ParametricIndex, [In()] [MarshalAs(UnmanagedType.R4)] float ParametricFrequency, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The four members from SetGraphicLevel down share one argument order: channel, index,
        /// float value, redraw flag. Because the layouts are the same, calling the wrong one still
        /// compiles, and only the DispId decides which value the control changes.
        /// </summary>
        [DispIdAttribute(0x60010003)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetParametricQ([In()] [MarshalAs(UnmanagedType.I2)] short Channel, [In()] [MarshalAs(UnmanagedType.I2)] short ParametricIndex, [In()] [MarshalAs(UnmanagedType.R4)] float ParametricQ, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The enum crosses as an unsigned 32-bit U4, so the control receives its numeric value,
        /// not its name.
        /// </summary>
        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetEditMode([In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lEditMode, [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The filter type goes as U4 and the slope as a signed 32-bit I4. This is the only member
        /// that sets both in one call.
        /// </summary>
        [DispIdAttribute(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetFilterEx([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short sFilternDx, [In()] [MarshalAs(UnmanagedType.U4)] tag_enFilterType lFilterType, [In()] [MarshalAs(UnmanagedType.I4)] int lFilterSlope, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The argument named lFilterType is declared as tag_enEditModeType, the same enum
        /// SetEditMode takes, so callers pass a member of that enum here.
        /// </summary>
        [DispIdAttribute(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetQLaw([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lFilterType, [In()] [MarshalAs(UnmanagedType.I4)] int lQLaw, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The channel here is a 32-bit I4, while every other channel parameter is a 16-bit I2. An
        /// int channel reused for the other calls must be cast to short. In an unchecked context,
        /// 40000 becomes 40000 - 65536 = -25536; in a checked context the cast throws.
        /// </summary>
        [DispIdAttribute(4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetCurrentChannel([In()] [MarshalAs(UnmanagedType.I4)] int lCurrentChannel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// AddFilter takes a type but no slope; SetFilterEx is the member that passes the slope.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(5)]
        void AddFilter([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.U4)] tag_enFilterType lFilterType, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// RemoveFilter and RemoveParametric name the item only by channel and index, with no type
        /// argument.
        /// </summary>
        [DispIdAttribute(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveFilter([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AddParametric([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        void RemoveParametric([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The band is addressed by three values together: channel, enum value and index.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(9)]
        void SetActiveBand([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lFilterType, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// Both flags are VARIANT_BOOL, so true crosses as -1 and false as 0.
        /// </summary>
        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetDynamicsHiBandActive([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bActive, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The address is the same three values as in SetActiveBand, followed by two bools.
        /// Swapping bBypass and bRedraw compiles without warning.
        /// </summary>
        [DispIdAttribute(11)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetGeneralFilterBypass([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lFilterType, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bBypass, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The bHighBand flag comes before the float here, in SetDynamicsQ and in SetDynamicsLevel,
        /// so all three share one argument order.
        /// </summary>
        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetDynamicsFrequency([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bHighBand, [In()] [MarshalAs(UnmanagedType.R4)] float fFrequency, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetDynamicsQ([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bHighBand, [In()] [MarshalAs(UnmanagedType.R4)] float fQ, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetDynamicsLevel([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bHighBand, [In()] [MarshalAs(UnmanagedType.R4)] float fLevel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// SetFilterFrequency, SetFilterLevel and SetFilterQ, at DispIds 15, 16 and 20, take
        /// channel, index, float and redraw flag in that order.
        /// </summary>
        [DispIdAttribute(15)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetFilterFrequency([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.R4)] float fFrequency, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(16)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetFilterLevel([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.R4)] float fLevel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// SetAllFlat takes a channel but no index. SetGeneralFilterFlat narrows the same flag to
        /// one enum value and index.
        /// </summary>
        [DispIdAttribute(17)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetAllFlat([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bFlat, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(18)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetGeneralFilterFlat([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lFilterType, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bFlat, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// This and SetEditMode are the only Set members with no channel argument.
        /// </summary>
        [DispIdAttribute(19)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetGraphFilled([In()] [MarshalAs(UnmanagedType.VariantBool)] bool bFilled, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        [DispIdAttribute(20)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetFilterQ([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.R4)] float fQ, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The slope here is an enum marshalled as U4, unlike the I4 integer slope that SetFilterEx
        /// takes.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(21)]
        void SetDynamicsSlope([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short snDx, [In()] [MarshalAs(UnmanagedType.U4)] tag_enDynamcsSlopeType sDynamicsSlope, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// The method returns void, so the count comes back only through the ref short, which
        /// crosses as a pointer to a 16-bit value. C# requires the variable to be assigned before
        /// the call, and that starting value is sent in as well.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(22)]
        void GetNumberOfFilters([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [Out()] ref short psNumberOfFilters);
        
        [DispIdAttribute(23)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void GetNumberOfParametrics([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [Out()] ref short psNumberOfParametrics);
        
        /// <summary>
        /// RemoveAllFilters and RemoveAllParametrics take no redraw flag, unlike RemoveFilter and
        /// RemoveParametric.
        /// </summary>
        [DispIdAttribute(24)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveAllFilters([In()] [MarshalAs(UnmanagedType.I2)] short sChannel);
        
        [DispIdAttribute(25)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void RemoveAllParametrics([In()] [MarshalAs(UnmanagedType.I2)] short sChannel);
        
        /// <summary>
        /// SetGraphicQ uses the same argument order as SetGraphicLevel but sits in the low DispId
        /// range at 26.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(26)]
        void SetGraphicQ([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.I2)] short sGraphicIndex, [In()] [MarshalAs(UnmanagedType.R4)] float fQ, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// SetGeneralFilterIn addresses a channel and an enum value with no index, unlike the
        /// bypass and flat setters at DispIds 11 and 18.
        /// </summary>
        [DispIdAttribute(27)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetGeneralFilterIn([In()] [MarshalAs(UnmanagedType.I2)] short sChannel, [In()] [MarshalAs(UnmanagedType.U4)] tag_enEditModeType lType, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bIn, [In()] [MarshalAs(UnmanagedType.VariantBool)] bool bRedraw);
        
        /// <summary>
        /// Both bounds come back through the ref shorts. The values the caller stored in them are
        /// sent in first, since the parameters are In and Out.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(28)]
        void GetSelectedGraphics([In()] [Out()] ref short sStart, [In()] [Out()] ref short sFinish);
        
        /// <summary>
        /// The directory crosses as a BSTR. This is the only member that takes a string.
        /// </summary>
        [DispIdAttribute(29)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void InitialiseImages([In()] [MarshalAs(UnmanagedType.BStr)] string pstrDirectory);
    }
}
