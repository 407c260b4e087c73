/*
 * Declares the managed bindings for a COM graph object; the types hold no fields of their own.
 * Code creates the object through the OBRINO_GraphObject interface, which yields an
 * OBRINO_GraphObjectClass. Its extern methods forward each call to the COM object, with a channel,
 * usually a band index and value, and mostly a trailing bRedraw flag. Changes flow back through
 * the dispatch source interface _IOBRINO_GraphObjectEvents, which the event provider links to the
 * six delegate-typed .NET events. The three enums travel as integer codes that select edit mode,
 * filter type and dynamics slope.
 */
namespace SolmeTo {
    
    
    /// <summary>
    /// ComImportAttribute means the runtime does not implement this class: the GuidAttribute value
    /// is the CLSID used when it is created, and creation throws a COMException if no server is
    /// registered under it. ClassInterfaceAttribute with 0 is ClassInterfaceType.None, so no class
    /// interface is generated and members are reached through the implemented interfaces. The
    /// ComSourceInterfaces string is a null-separated list ended by a double null. Here it names
    /// only _IOBRINO_GraphObjectEvents, whose callbacks feed the events at the end of the class.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)2)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("SolmeTo._IOBRINO_GraphObjectEvents\0\0")]
    [System.Runtime.InteropServices.GuidAttribute("63E17749-E888-404C-B1AE-9E62C29FD117")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public class OBRINO_GraphObjectClass : IOBRINO_GraphObject, OBRINO_GraphObject, _IOBRINO_GraphObjectEvents_Event {
        
        /// <summary>
        /// The four methods from here through SetParametricQ use dispatch IDs 1610743808 to
        /// 1610743811 (0x60020000 upward), and the rest use 1 to 29, so the two ranges never
        /// collide. The IDs must match the object's type library, because a caller that invokes by
        /// DISPID reaches whichever method holds that number. extern with InternalCall means there
        /// is no managed body; the runtime forwards the call to the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGraphicLevel(
                    [System.Runtime.InteropServices.InAttribute()] short Channel, 
                    [System.Runtime.InteropServices.InAttribute()] short GraphicIndex, 
                    [System.Runtime.InteropServices.InAttribute()] float GraphicLevel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Has the same channel, index, value and redraw shape as SetGraphicLevel, but selects a
        /// parametric band by ParametricIndex. The value is a 4-byte float, so a double such as 3.5
        /// needs an explicit (float) cast at the call site.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetParametricLevel(
                    [System.Runtime.InteropServices.InAttribute()] short Channel, 
                    [System.Runtime.InteropServices.InAttribute()] short ParametricIndex, 
                    [System.Runtime.InteropServices.InAttribute()] float ParametricLevel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Frequency, level and Q of one parametric band are set by three separate calls, each with
        /// its own bRedraw flag. Nothing here groups them, so the COM object receives them one at a
        /// time in the caller's order.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetParametricFrequency(
                    [System.Runtime.InteropServices.InAttribute()] short Channel, 
                    [System.Runtime.InteropServices.InAttribute()] short ParametricIndex, 
                    [System.Runtime.InteropServices.InAttribute()] float ParametricFrequency, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Uses the same Channel and ParametricIndex as SetParametricFrequency and
        /// SetParametricLevel; a mismatched index in one of the three calls edits a different band
        /// from the other two.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetParametricQ(
                    [System.Runtime.InteropServices.InAttribute()] short Channel, 
                    [System.Runtime.InteropServices.InAttribute()] short ParametricIndex, 
                    [System.Runtime.InteropServices.InAttribute()] float ParametricQ, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// This is the only bool parameter in the class without InAttribute. A by-value parameter
        /// marshals in only anyway, so bRedraw marshals the same way as in the other setters.
        /// lEditMode also accepts enEditAll (-1), which lies outside the 0 to 3 range of the other
        /// members.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetEditMode(
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lEditMode, 
                    bool bRedraw);
        
        /// <summary>
        /// Unlike AddFilter, this also takes lFilterSlope, as a plain int. No enum constrains it,
        /// so any 32-bit value reaches the COM object without a managed-side check.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFilterEx(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short sFilternDx, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enFilterType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] int lFilterSlope, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// The parameter named lFilterType is typed tag_enEditModeType, not tag_enFilterType, so it
        /// takes an edit-mode value such as enParametric (1). A filter-type code would need a cast
        /// and would then be read as an edit mode. lQLaw is a plain int with no enum bound.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetQLaw(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] int lQLaw, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Takes the channel as int, while every other channel parameter in the class is short. A
        /// channel above 32767 fits here but not in the short-channel methods. Narrowing it with a
        /// cast wraps silently in an unchecked context, so 32768 becomes -32768.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetCurrentChannel(
                    [System.Runtime.InteropServices.InAttribute()] int lCurrentChannel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// AddFilter takes a type but no slope, whereas SetFilterEx takes both for an index.
        /// GetNumberOfFilters on the same channel reads the count afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddFilter(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enFilterType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Removes a filter chosen by channel and index. RemoveAllFilters clears a channel in one
        /// call and takes no bRedraw flag.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveFilter(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Parametric bands have their own add, remove, remove-all and count calls, parallel to the
        /// filter ones. AddParametric takes no type argument, unlike AddFilter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddParametric(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveParametric(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Like SetQLaw, SetGeneralFilterBypass and SetGeneralFilterFlat, this passes a
        /// tag_enEditModeType under the name lFilterType. Its argument order is channel, kind,
        /// index, which differs from SetDynamicsHiBandActive (channel, index, flag).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetActiveBand(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Dynamics calls select a band by channel and snDx. This call sets bActive for that band,
        /// while the frequency, Q and level setters below choose the side per call with bHighBand.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDynamicsHiBandActive(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bActive, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Two bool flags sit side by side, bBypass first and bRedraw last. A positional call that
        /// swaps them compiles without warning, because both are bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGeneralFilterBypass(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bBypass, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// bHighBand comes before the value here and in SetDynamicsQ and SetDynamicsLevel. The
        /// DynamicsBandGainChanged event delivers it last, after the gain, so setters and handlers
        /// find the flag in different positions.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDynamicsFrequency(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bHighBand, 
                    [System.Runtime.InteropServices.InAttribute()] float fFrequency, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDynamicsQ(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bHighBand, 
                    [System.Runtime.InteropServices.InAttribute()] float fQ, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDynamicsLevel(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bHighBand, 
                    [System.Runtime.InteropServices.InAttribute()] float fLevel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// The plain filter setters (frequency, level, and SetFilterQ further down) take no
        /// bHighBand or kind argument; the filter is chosen by sChannel and snDx alone.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFilterFrequency(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] float fFrequency, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFilterLevel(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] float fLevel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// SetAllFlat takes only a channel and one bFlat flag. SetGeneralFilterFlat adds a kind and
        /// an index to narrow the same flag to one band.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetAllFlat(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] bool bFlat, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGeneralFilterFlat(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lFilterType, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] bool bFlat, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// The only setter with neither a channel nor an index argument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGraphFilled(
                    [System.Runtime.InteropServices.InAttribute()] bool bFilled, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFilterQ(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] float fQ, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// sDynamicsSlope is an enum despite the s prefix used for shorts elsewhere. It marshals as
        /// a 32-bit integer from enSlopeOff (0) to enSlope12dbHi (4).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetDynamicsSlope(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short snDx, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enDynamcsSlopeType sDynamicsSlope, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// The result comes back through a ref short marked In and Out. C# requires the variable to
        /// be assigned before the call, and the count is read from it afterwards. For example,
        /// short n = 0; GetNumberOfFilters(1, ref n); leaves n holding whatever the COM object
        /// wrote.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNumberOfFilters(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref short psNumberOfFilters);
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetNumberOfParametrics(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref short psNumberOfParametrics);
        
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAllFilters(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel);
        
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAllParametrics(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel);
        
        /// <summary>
        /// Graphic bands take Q through this call but level through SetGraphicLevel. That method
        /// names the same parameters Channel and GraphicIndex instead of sChannel and
        /// sGraphicIndex.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGraphicQ(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] short sGraphicIndex, 
                    [System.Runtime.InteropServices.InAttribute()] float fQ, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Takes a kind but no index, unlike SetGeneralFilterBypass and SetGeneralFilterFlat. The
        /// parameter type also admits enEditAll (-1).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetGeneralFilterIn(
                    [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                    [System.Runtime.InteropServices.InAttribute()] tag_enEditModeType lType, 
                    [System.Runtime.InteropServices.InAttribute()] bool bIn, 
                    [System.Runtime.InteropServices.InAttribute()] bool bRedraw);
        
        /// <summary>
        /// Both refs carry values in and out, so initialise them before the call. Nothing on the
        /// managed side orders the pair, so a caller should not assume sStart is no greater than
        /// sFinish.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetSelectedGraphics(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref short sStart, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref short sFinish);
        
        /// <summary>
        /// The directory string is marshaled as a BSTR, and a null string goes across as a null
        /// BSTR. The path is passed as is, with no managed check that the directory exists.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void InitialiseImages(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pstrDirectory);
        
        /// <summary>
        /// These events have no managed bodies. Adding or removing a handler goes through the event
        /// provider named on _IOBRINO_GraphObjectEvents_Event, which links delegates to the
        /// _IOBRINO_GraphObjectEvents callbacks. Handlers run on whatever thread the COM object
        /// calls back on, so UI code may need to switch threads itself.
        /// </summary>
        public virtual extern event _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler FilterGainChanged;
        public virtual extern event _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler FilterFrequencyChanged;
        public virtual extern event _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler FilterQChanged;
        public virtual extern event _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler DynamicsBandGainChanged;
        public virtual extern event _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler MultiBandGraphicEQChange;
        public virtual extern event _IOBRINO_GraphObjectEvents_MouseUpEventHandler MouseUp;
    }
    
    /// <summary>
    /// CoClassAttribute lets C# code write new OBRINO_GraphObject(), which the compiler turns into
    /// creation of OBRINO_GraphObjectClass. The interface adds no members; it joins the method
    /// interface and the event interface so one reference reaches both.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F909EEDC-CC1C-4C57-8E5A-FE1BC8256F1F")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(OBRINO_GraphObjectClass))]
    public interface OBRINO_GraphObject : IOBRINO_GraphObject, _IOBRINO_GraphObjectEvents_Event {
    }
    
    /// <summary>
    /// ComEventInterfaceAttribute ties these events to the source interface and names
    /// _IOBRINO_GraphObjectEvents_EventProvider as the type the runtime uses to subscribe.
    /// ComVisible(false) keeps this managed-side interface out of what COM clients see.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_IOBRINO_GraphObjectEvents), typeof(_IOBRINO_GraphObjectEvents_EventProvider))]
    public interface _IOBRINO_GraphObjectEvents_Event {
        event _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler FilterGainChanged;
        event _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler FilterFrequencyChanged;
        event _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler FilterQChanged;
        event _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler DynamicsBandGainChanged;
        event _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler MultiBandGraphicEQChange;
        event _IOBRINO_GraphObjectEvents_MouseUpEventHandler MouseUp;
    }
    
    /// <summary>
    /// InterfaceTypeAttribute with 2 is ComInterfaceType.InterfaceIsIDispatch, so the COM object
    /// raises these callbacks through IDispatch::Invoke and the sink matches them by
    /// DispIdAttribute. Renumbering a method here would send a callback to a different handler or
    /// to none.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("46724C0F-6895-4C71-8F66-49E26C315B37")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)4096)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface _IOBRINO_GraphObjectEvents {
        /// <summary>
        /// Event DISPIDs start at 2, not 1. lType arrives as a plain int rather than one of the
        /// enums below, so a handler comparing it with an enum must cast, and nothing here fixes a
        /// mapping between them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void FilterGainChanged(
                        [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                        [System.Runtime.InteropServices.InAttribute()] int lType, 
                        [System.Runtime.InteropServices.InAttribute()] short snDx, 
                        [System.Runtime.InteropServices.InAttribute()] float fGain);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void FilterFrequencyChanged(
                        [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                        [System.Runtime.InteropServices.InAttribute()] int lType, 
                        [System.Runtime.InteropServices.InAttribute()] short snDx, 
                        [System.Runtime.InteropServices.InAttribute()] float fFrequency);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void FilterQChanged(
                        [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                        [System.Runtime.InteropServices.InAttribute()] int lType, 
                        [System.Runtime.InteropServices.InAttribute()] short snDx, 
                        [System.Runtime.InteropServices.InAttribute()] float fQ);
        
        /// <summary>
        /// The channel parameter is named cChannel here but is still a short, and bHighBand arrives
        /// after fGain.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DynamicsBandGainChanged(
                        [System.Runtime.InteropServices.InAttribute()] short cChannel, 
                        [System.Runtime.InteropServices.InAttribute()] short snDx, 
                        [System.Runtime.InteropServices.InAttribute()] float fGain, 
                        [System.Runtime.InteropServices.InAttribute()] bool bHighBand);
        
        /// <summary>
        /// UnmanagedType.Struct marks each argument as a VARIANT. avnBands and avfGains therefore
        /// arrive as object, with a runtime type set by what the COM object stored. A handler must
        /// test the type before casting, and nothing here ties the two lengths together.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MultiBandGraphicEQChange(
                        [System.Runtime.InteropServices.InAttribute()] short sChannel, 
                        [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object avnBands, 
                        [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object avfGains);
        
        /// <summary>
        /// Carries no arguments, so a handler learns only that the callback fired, with no position
        /// or state attached.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MouseUp();
    }
    
    /// <summary>
    /// Each delegate repeats the parameter list of the matching _IOBRINO_GraphObjectEvents method,
    /// including its In and MarshalAs attributes, and has to stay in step with it.
    /// ComVisible(false) keeps the delegates from being exported to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler([System.Runtime.InteropServices.InAttribute()] short sChannel, [System.Runtime.InteropServices.InAttribute()] int lType, [System.Runtime.InteropServices.InAttribute()] short snDx, [System.Runtime.InteropServices.InAttribute()] float fGain);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler([System.Runtime.InteropServices.InAttribute()] short sChannel, [System.Runtime.InteropServices.InAttribute()] int lType, [System.Runtime.InteropServices.InAttribute()] short snDx, [System.Runtime.InteropServices.InAttribute()] float fFrequency);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler([System.Runtime.InteropServices.InAttribute()] short sChannel, [System.Runtime.InteropServices.InAttribute()] int lType, [System.Runtime.InteropServices.InAttribute()] short snDx, [System.Runtime.InteropServices.InAttribute()] float fQ);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler([System.Runtime.InteropServices.InAttribute()] short cChannel, [System.Runtime.InteropServices.InAttribute()] short snDx, [System.Runtime.InteropServices.InAttribute()] float fGain, [System.Runtime.InteropServices.InAttribute()] bool bHighBand);
    
    /// <summary>
    /// The two object arguments keep their VARIANT marshaling here too, so handlers receive the
    /// same unwrapped values the source interface method got.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler([System.Runtime.InteropServices.InAttribute()] short sChannel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object avnBands, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object avfGains);
    
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IOBRINO_GraphObjectEvents_MouseUpEventHandler();
    
    /// <summary>
    /// Slope codes for SetDynamicsSlope, with int as the backing type. Apart from enSlopeOff (0),
    /// odd values are the Lo members and even values the Hi members: 3 is enSlope12dbLo and 4 is
    /// enSlope12dbHi.
    /// </summary>
    public enum tag_enDynamcsSlopeType {
        
        enSlopeOff = 0,
        
        enSlope6dbLo = 1,
        
        enSlope6dbHi = 2,
        
        enSlope12dbLo = 3,
        
        enSlope12dbHi = 4,
    }
    
    /// <summary>
    /// Selects which kind of band a call addresses. SetEditMode takes it directly, and SetQLaw,
    /// SetActiveBand, SetGeneralFilterBypass, SetGeneralFilterFlat and SetGeneralFilterIn take it
    /// as a kind selector.
    /// </summary>
    public enum tag_enEditModeType {
        
        /// <summary>
        /// The only negative member. A loop over 0 to 3 skips it, and a test such as value &gt;= 0
        /// separates it from the single kinds.
        /// </summary>
        enEditAll = -1,
        
        enGraphic = 0,
        
        enParametric = 1,
        
        enDynamic = 2,
        
        enFilters = 3,
    }
    
    /// <summary>
    /// Filter type codes for AddFilter and SetFilterEx. The values run from 0 to 21 with no gaps.
    /// </summary>
    public enum tag_enFilterType {
        
        /// <summary>
        /// As the zero code, this is what default(tag_enFilterType) or an unassigned field of this
        /// type holds.
        /// </summary>
        enFilterTypeOut = 0,
        
        enFilterTypeNotch = 1,
        
        /// <summary>
        /// The LPBTW run from 2 to 7 and the HPBTW run from 8 to 13 list the same six slopes in the
        /// same order. Adding 6 therefore maps one to its partner: LPBTW24dB (5) + 6 = HPBTW24dB
        /// (11).
        /// </summary>
        enFilterTypeLPBTW6dB = 2,
        
        enFilterTypeLPBTW12dB = 3,
        
        enFilterTypeLPBTW18dB = 4,
        
        enFilterTypeLPBTW24dB = 5,
        
        enFilterTypeLPBTW36dB = 6,
        
        enFilterTypeLPBTW48dB = 7,
        
        enFilterTypeHPBTW6dB = 8,
        
        enFilterTypeHPBTW12dB = 9,
        
        enFilterTypeHPBTW18dB = 10,
        
        enFilterTypeHPBTW24dB = 11,
        
        enFilterTypeHPBTW36dB = 12,
        
        enFilterTypeHPBTW48dB = 13,
        
        /// <summary>
        /// The shelf types at 14 to 17 come in Lo and Hi pairs, each with 6dB and 12dB members, and
        /// they do not follow the add-6 pattern above.
        /// </summary>
        enFilterTypeLoShelf6dB = 14,
        
        enFilterTypeLoShelf12dB = 15,
        
        enFilterTypeHiShelf6dB = 16,
        
        enFilterTypeHiShelf12dB = 17,
        
        /// <summary>
        /// The PK types at 18 to 21 list HP before LP, the reverse of the order from 2 to 13. The
        /// partner offset here is 2, not 6: HPBTWPK12dB (18) + 2 = LPBTWPK12dB (20).
        /// </summary>
        enFilterTypeHPBTWPK12dB = 18,
        
        enFilterTypeHPBTWPK24dB = 19,
        
        enFilterTypeLPBTWPK12dB = 20,
        
        enFilterTypeLPBTWPK24dB = 21,
        
        /// <summary>
        /// Not a filter type but the count of the 22 codes before it, one past the last. A range
        /// check written as value &lt; enMaxFilterTypes accepts every real type.
        /// </summary>
        enMaxFilterTypes = 22,
    }
}
