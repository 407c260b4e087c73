namespace AxSolmeTo
{
    /// <summary>
    /// The ClsidAttribute and the string passed to the base constructor carry the same class id,
    /// which AxHost uses to create the hosted ActiveX control. DesignTimeVisibleAttribute(true)
    /// lets the Windows Forms designer show this wrapper as a control.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(true), System.Windows.Forms.AxHost.ClsidAttribute("{63e17749-e888-404c-b1ae-9e62c29fd117}")]
    public class AxOBRINO_GraphObject : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Typed handle on the hosted control, and the only route by which the wrapper methods
        /// reach it. It stays null until AttachInterfaces casts the AxHost's underlying object, so
        /// every method below checks it first.
        /// </summary>
        private SolmeTo.IOBRINO_GraphObject ocx;
        
        /// <summary>
        /// The sink object that receives the control's events. CreateSink builds it and it holds a
        /// back reference to this wrapper, so events flow from the control into the sink and back
        /// out through the Raise methods.
        /// </summary>
        private AxOBRINO_GraphObjectEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Kept from CreateSink so DetachSink can disconnect the same subscription later. Without
        /// it there would be no handle to end event delivery on teardown.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Passing the class id to AxHost is all the setup here. Creating the control, attaching
        /// interfaces and wiring the sink happen later, when AxHost runs its own lifecycle and
        /// calls the overrides below.
        /// </summary>
        public AxOBRINO_GraphObject() : 
                base("63e17749-e888-404c-b1ae-9e62c29fd117")
        {
        }
        
        /// <summary>
        /// Named with an Event suffix, which keeps it apart from the MouseUp event that Control
        /// already defines. Subscribing to the inherited MouseUp does not receive this one, which
        /// is raised only by the sink's MouseUp method.
        /// </summary>
        public event System.EventHandler MouseUpEvent;
        
        /// <summary>
        /// The remaining five events each use their own delegate type from the end of this
        /// namespace. Every one of them receives this wrapper as sender and a wrapper object
        /// holding the control's arguments.
        /// </summary>
        public event _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler MultiBandGraphicEQChange;
        
        public event _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler DynamicsBandGainChanged;
        
        public event _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler FilterQChanged;
        
        public event _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler FilterFrequencyChanged;
        
        public event _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler FilterGainChanged;
        
        /// <summary>
        /// Forwards the directory string exactly as given. The wrapper does not check for null,
        /// empty or missing directories, so any such handling is left to the control.
        /// </summary>
        public virtual void InitialiseImages(string pstrDirectory)
        {
            // This guard opens every wrapper method. If AttachInterfaces has not yet produced a
            // typed ocx, the call fails with InvalidActiveXStateException naming the method and
            // MethodInvoke, and nothing reaches the control.
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitialiseImages", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.InitialiseImages(pstrDirectory);
        }
        
        /// <summary>
        /// Both values go by reference, so after the call they hold whatever the control wrote. If
        /// the guard throws, the caller's variables keep their prior values. For example, sStart =
        /// 0 and sFinish = 0 remain 0.
        /// </summary>
        public virtual void GetSelectedGraphics(ref short sStart, ref short sFinish)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSelectedGraphics", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetSelectedGraphics(ref sStart, ref sFinish);
        }
        
        /// <summary>
        /// The filter group is chosen by a tag_enEditModeType value, not by the tag_enFilterType
        /// that AddFilter uses. Callers need the right one of the two enums for each method.
        /// </summary>
        public virtual void SetGeneralFilterIn(short sChannel, SolmeTo.tag_enEditModeType lType, bool bIn, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGeneralFilterIn", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGeneralFilterIn(sChannel, lType, bIn, bRedraw);
        }
        
        /// <summary>
        /// The channel, index, Q and redraw flag all pass through unchanged. The wrapper does no
        /// range checking on fQ or sGraphicIndex.
        /// </summary>
        public virtual void SetGraphicQ(short sChannel, short sGraphicIndex, float fQ, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGraphicQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGraphicQ(sChannel, sGraphicIndex, fQ, bRedraw);
        }
        
        /// <summary>
        /// Takes only a channel. Unlike RemoveParametric, it has no snDx and no redraw flag, so any
        /// repaint after it is up to the control.
        /// </summary>
        public virtual void RemoveAllParametrics(short sChannel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveAllParametrics", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveAllParametrics(sChannel);
        }
        
        /// <summary>
        /// Same shape as RemoveAllParametrics but forwards to the control's RemoveAllFilters. The
        /// two are separate calls on the control.
        /// </summary>
        public virtual void RemoveAllFilters(short sChannel)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveAllFilters", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveAllFilters(sChannel);
        }
        
        /// <summary>
        /// The count comes back through the ref argument rather than a return value. A caller
        /// typically writes short n = 0; GetNumberOfParametrics(ch, ref n); and reads n afterwards,
        /// and n stays 0 if the guard throws.
        /// </summary>
        public virtual void GetNumberOfParametrics(short sChannel, ref short psNumberOfParametrics)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetNumberOfParametrics", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetNumberOfParametrics(sChannel, ref psNumberOfParametrics);
        }
        
        /// <summary>
        /// Works like GetNumberOfParametrics, but asks the control's GetNumberOfFilters. The result
        /// lands in psNumberOfFilters.
        /// </summary>
        public virtual void GetNumberOfFilters(short sChannel, ref short psNumberOfFilters)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetNumberOfFilters", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetNumberOfFilters(sChannel, ref psNumberOfFilters);
        }
        
        /// <summary>
        /// The slope is a tag_enDynamcsSlopeType value, and it is forwarded with that spelling
        /// unchanged.
        /// </summary>
        public virtual void SetDynamicsSlope(short sChannel, short snDx, SolmeTo.tag_enDynamcsSlopeType sDynamicsSlope, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDynamicsSlope", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDynamicsSlope(sChannel, snDx, sDynamicsSlope, bRedraw);
        }
        
        /// <summary>
        /// Unlike SetDynamicsQ, this setter takes no bHighBand flag.
        /// </summary>
        public virtual void SetFilterQ(short sChannel, short snDx, float fQ, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFilterQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetFilterQ(sChannel, snDx, fQ, bRedraw);
        }
        
        /// <summary>
        /// Takes no channel, unlike most setters here.
        /// </summary>
        public virtual void SetGraphFilled(bool bFilled, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGraphFilled", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGraphFilled(bFilled, bRedraw);
        }
        
        /// <summary>
        /// Like SetGeneralFilterBypass, it selects the group by tag_enEditModeType and the item by
        /// snDx. The bool differs: bFlat here, bBypass there.
        /// </summary>
        public virtual void SetGeneralFilterFlat(short sChannel, SolmeTo.tag_enEditModeType lFilterType, short snDx, bool bFlat, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGeneralFilterFlat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGeneralFilterFlat(sChannel, lFilterType, snDx, bFlat, bRedraw);
        }
        
        /// <summary>
        /// Takes a channel and the flag but no snDx, so it is not tied to one indexed item the way
        /// SetGeneralFilterFlat is.
        /// </summary>
        public virtual void SetAllFlat(short sChannel, bool bFlat, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAllFlat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetAllFlat(sChannel, bFlat, bRedraw);
        }
        
        /// <summary>
        /// The level, frequency and Q setters for filters share one argument order: channel, snDx,
        /// value, redraw. Only the control method that receives them differs.
        /// </summary>
        public virtual void SetFilterLevel(short sChannel, short snDx, float fLevel, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFilterLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetFilterLevel(sChannel, snDx, fLevel, bRedraw);
        }
        
        public virtual void SetFilterFrequency(short sChannel, short snDx, float fFrequency, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFilterFrequency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetFilterFrequency(sChannel, snDx, fFrequency, bRedraw);
        }
        
        /// <summary>
        /// Here bHighBand comes before the level. In the DynamicsBandGainChanged event args it
        /// comes after fGain, so mapping between the two needs care with the order.
        /// </summary>
        public virtual void SetDynamicsLevel(short sChannel, short snDx, bool bHighBand, float fLevel, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDynamicsLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDynamicsLevel(sChannel, snDx, bHighBand, fLevel, bRedraw);
        }
        
        /// <summary>
        /// Shares the argument order of SetDynamicsLevel, with the Q value in place of the level.
        /// </summary>
        public virtual void SetDynamicsQ(short sChannel, short snDx, bool bHighBand, float fQ, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDynamicsQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDynamicsQ(sChannel, snDx, bHighBand, fQ, bRedraw);
        }
        
        /// <summary>
        /// Shares the argument order of SetDynamicsLevel, with the frequency value in place of the
        /// level.
        /// </summary>
        public virtual void SetDynamicsFrequency(short sChannel, short snDx, bool bHighBand, float fFrequency, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDynamicsFrequency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDynamicsFrequency(sChannel, snDx, bHighBand, fFrequency, bRedraw);
        }
        
        public virtual void SetGeneralFilterBypass(short sChannel, SolmeTo.tag_enEditModeType lFilterType, short snDx, bool bBypass, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGeneralFilterBypass", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGeneralFilterBypass(sChannel, lFilterType, snDx, bBypass, bRedraw);
        }
        
        /// <summary>
        /// Takes bActive rather than a bHighBand selector.
        /// </summary>
        public virtual void SetDynamicsHiBandActive(short sChannel, short snDx, bool bActive, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDynamicsHiBandActive", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDynamicsHiBandActive(sChannel, snDx, bActive, bRedraw);
        }
        
        /// <summary>
        /// Forwards the channel, the tag_enEditModeType group, snDx and the redraw flag unchanged.
        /// </summary>
        public virtual void SetActiveBand(short sChannel, SolmeTo.tag_enEditModeType lFilterType, short snDx, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetActiveBand", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetActiveBand(sChannel, lFilterType, snDx, bRedraw);
        }
        
        /// <summary>
        /// RemoveParametric and AddParametric take the same three arguments. Neither takes a type
        /// argument, unlike AddFilter.
        /// </summary>
        public virtual void RemoveParametric(short sChannel, short snDx, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveParametric", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveParametric(sChannel, snDx, bRedraw);
        }
        
        public virtual void AddParametric(short sChannel, short snDx, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddParametric", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AddParametric(sChannel, snDx, bRedraw);
        }
        
        public virtual void RemoveFilter(short sChannel, short snDx, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveFilter", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveFilter(sChannel, snDx, bRedraw);
        }
        
        /// <summary>
        /// AddFilter is the only add method that takes a type, and that type is tag_enFilterType.
        /// RemoveFilter needs only the channel and snDx.
        /// </summary>
        public virtual void AddFilter(short sChannel, short snDx, SolmeTo.tag_enFilterType lFilterType, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddFilter", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AddFilter(sChannel, snDx, lFilterType, bRedraw);
        }
        
        /// <summary>
        /// The channel is an int here, while every other method takes a short channel. Moving a
        /// value from here into the others needs a cast, and an unchecked cast wraps out-of-range
        /// values. For example, (short)40000 becomes -25536.
        /// </summary>
        public virtual void SetCurrentChannel(int lCurrentChannel, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetCurrentChannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetCurrentChannel(lCurrentChannel, bRedraw);
        }
        
        /// <summary>
        /// lQLaw is an int that goes to the control as-is. The wrapper gives its values no names or
        /// limits.
        /// </summary>
        public virtual void SetQLaw(short sChannel, SolmeTo.tag_enEditModeType lFilterType, int lQLaw, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetQLaw", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetQLaw(sChannel, lFilterType, lQLaw, bRedraw);
        }
        
        /// <summary>
        /// The slope is a plain int here, unlike SetDynamicsSlope, which takes an enum.
        /// </summary>
        public virtual void SetFilterEx(short sChannel, short sFilternDx, SolmeTo.tag_enFilterType lFilterType, int lFilterSlope, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFilterEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetFilterEx(sChannel, sFilternDx, lFilterType, lFilterSlope, bRedraw);
        }
        
        /// <summary>
        /// The mode is global rather than per channel, since no channel is passed. It uses the same
        /// tag_enEditModeType as the per-group setters.
        /// </summary>
        public virtual void SetEditMode(SolmeTo.tag_enEditModeType lEditMode, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetEditMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetEditMode(lEditMode, bRedraw);
        }
        
        /// <summary>
        /// The parametric and graphic setters use full-word parameter names, but they forward in
        /// the same channel, index, value, redraw order as the filter setters.
        /// </summary>
        public virtual void SetParametricQ(short channel, short parametricIndex, float parametricQ, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetParametricQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetParametricQ(channel, parametricIndex, parametricQ, bRedraw);
        }
        
        public virtual void SetParametricFrequency(short channel, short parametricIndex, float parametricFrequency, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetParametricFrequency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetParametricFrequency(channel, parametricIndex, parametricFrequency, bRedraw);
        }
        
        public virtual void SetParametricLevel(short channel, short parametricIndex, float parametricLevel, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetParametricLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetParametricLevel(channel, parametricIndex, parametricLevel, bRedraw);
        }
        
        /// <summary>
        /// Forwards to the control's SetGraphicLevel.
        /// </summary>
        public virtual void SetGraphicLevel(short channel, short graphicIndex, float graphicLevel, bool bRedraw)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGraphicLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetGraphicLevel(channel, graphicIndex, graphicLevel, bRedraw);
        }
        
        /// <summary>
        /// AxHost calls this override while bringing the control up. Exceptions are caught here, so
        /// a failed subscription does not stop the host from showing the control.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxOBRINO_GraphObjectEventMulticaster(this);
                // The connection point subscribes the multicaster to the control's
                // _IOBRINO_GraphObjectEvents interface. From then on, every event the graph
                // fires arrives at one of the multicaster's methods. The multicaster and cookie
                // are built here, so the events depend on ocx having been set first by
                // AttachInterfaces.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(SolmeTo._IOBRINO_GraphObjectEvents));
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// AxHost calls this when releasing the control. Disconnecting the cookie ends the
        /// subscription made in CreateSink, and any exception from it is caught here.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// AxHost calls this after it has created the underlying control. It is the only place in
        /// this wrapper that assigns ocx.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // Until this cast succeeds, ocx stays null, and every wrapper method throws
                // InvalidActiveXStateException instead of calling into the control. If GetOcx
                // returns an object without the IOBRINO_GraphObject interface, the cast fails
                // and ocx remains null.
                this.ocx = ((SolmeTo.IOBRINO_GraphObject)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// Called by the sink. If no handler is subscribed, the null check makes the event a no-op.
        /// Otherwise all handlers run, in subscription order, on the thread that delivered the
        /// call.
        /// </summary>
        internal void RaiseOnMouseUpEvent(object sender, System.EventArgs e)
        {
            if ((this.MouseUpEvent != null))
            {
                MouseUpEvent(sender, e);
            }
        }
        
        /// <summary>
        /// The bands and gains objects inside e are exactly what the control passed. This wrapper
        /// does not inspect or convert them.
        /// </summary>
        internal void RaiseOnMultiBandGraphicEQChange(object sender, _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent e)
        {
            if ((this.MultiBandGraphicEQChange != null))
            {
                MultiBandGraphicEQChange(sender, e);
            }
        }
        
        /// <summary>
        /// Relays the DynamicsBandGainChanged args to subscribers. Their field order is cChannel,
        /// snDx, fGain, bHighBand.
        /// </summary>
        internal void RaiseOnDynamicsBandGainChanged(object sender, _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent e)
        {
            if ((this.DynamicsBandGainChanged != null))
            {
                DynamicsBandGainChanged(sender, e);
            }
        }
        
        /// <summary>
        /// Relays the FilterQChanged args to subscribers, following the same no-subscriber rule as
        /// RaiseOnMouseUpEvent.
        /// </summary>
        internal void RaiseOnFilterQChanged(object sender, _IOBRINO_GraphObjectEvents_FilterQChangedEvent e)
        {
            if ((this.FilterQChanged != null))
            {
                FilterQChanged(sender, e);
            }
        }
        
        /// <summary>
        /// Relays the FilterFrequencyChanged args to subscribers, following the same no-subscriber
        /// rule.
        /// </summary>
        internal void RaiseOnFilterFrequencyChanged(object sender, _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent e)
        {
            if ((this.FilterFrequencyChanged != null))
            {
                FilterFrequencyChanged(sender, e);
            }
        }
        
        /// <summary>
        /// Relays the FilterGainChanged args to subscribers, following the same no-subscriber rule.
        /// </summary>
        internal void RaiseOnFilterGainChanged(object sender, _IOBRINO_GraphObjectEvents_FilterGainChangedEvent e)
        {
            if ((this.FilterGainChanged != null))
            {
                FilterGainChanged(sender, e);
            }
        }
    }
    
    /// <summary>
    ///MultiBandGraphicEQChange Event wrapper class
    ///</summary>
    public class _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent
    {
        /// <summary>
        /// The fields of the event wrapper classes are public and writable. A handler that changes
        /// them affects only what later handlers on the same event see, not the control.
        /// </summary>
        public short sChannel;
        
        /// <summary>
        /// Typed object, so a handler must cast it to whatever runtime type the control supplies.
        /// Casting to the wrong type throws in the handler.
        /// </summary>
        public object avnBands;
        
        /// <summary>
        /// Typed object, like avnBands, and passed through unchanged.
        /// </summary>
        public object avfGains;
        
        public _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent(short sChannel, object avnBands, object avfGains)
        {
            this.sChannel = sChannel;
            this.avnBands = avnBands;
            this.avfGains = avfGains;
        }
    }
    
    /// <summary>
    ///DynamicsBandGainChanged Event wrapper class
    ///</summary>
    public class _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent
    {
        /// <summary>
        /// The channel field is named cChannel here, while the other event classes call it
        /// sChannel. Code that reads it must use this name.
        /// </summary>
        public short cChannel;
        
        public short snDx;
        
        public float fGain;

        /// <summary>
        /// Last in this class, though SetDynamicsLevel and its siblings take bHighBand before the
        /// value.
        /// </summary>
        public bool bHighBand;
        
        public _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent(short cChannel, short snDx, float fGain, bool bHighBand)
        {
            this.cChannel = cChannel;
            this.snDx = snDx;
            this.fGain = fGain;
            this.bHighBand = bHighBand;
        }
    }
    
    /// <summary>
    ///FilterQChanged Event wrapper class
    ///</summary>
    public class _IOBRINO_GraphObjectEvents_FilterQChangedEvent
    {
        public short sChannel;
        
        /// <summary>
        /// An int here, not tag_enEditModeType. Comparing it with that enum needs an explicit cast.
        /// </summary>
        public int lType;
        
        /// <summary>
        /// Forwarded from the control as given.
        /// </summary>
        public short snDx;
        
        public float fQ;
        
        public _IOBRINO_GraphObjectEvents_FilterQChangedEvent(short sChannel, int lType, short snDx, float fQ)
        {
            this.sChannel = sChannel;
            this.lType = lType;
            this.snDx = snDx;
            this.fQ = fQ;
        }
    }
    
    /// <summary>
    ///FilterFrequencyChanged Event wrapper class
    ///</summary>
    public class _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent
    {
        public short sChannel;
        
        /// <summary>
        /// An int, like lType in FilterQChanged, so comparing it with tag_enEditModeType needs an
        /// explicit cast.
        /// </summary>
        public int lType;
        
        public short snDx;
        
        public float fFrequency;
        
        public _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent(short sChannel, int lType, short snDx, float fFrequency)
        {
            this.sChannel = sChannel;
            this.lType = lType;
            this.snDx = snDx;
            this.fFrequency = fFrequency;
        }
    }
    
    /// <summary>
    ///FilterGainChanged Event wrapper class
    ///</summary>
    public class _IOBRINO_GraphObjectEvents_FilterGainChangedEvent
    {
        public short sChannel;
        
        /// <summary>
        /// An int, like lType in the other filter event classes, so comparing it with
        /// tag_enEditModeType needs an explicit cast.
        /// </summary>
        public int lType;
        
        public short snDx;
        
        public float fGain;
        
        public _IOBRINO_GraphObjectEvents_FilterGainChangedEvent(short sChannel, int lType, short snDx, float fGain)
        {
            this.sChannel = sChannel;
            this.lType = lType;
            this.snDx = snDx;
            this.fGain = fGain;
        }
    }
    
    /// <summary>
    /// Implements the control's event interface so the connection point can call it. Each method
    /// packs its arguments into the matching wrapper class and hands it to the parent's Raise
    /// method.
    /// </summary>
    public class AxOBRINO_GraphObjectEventMulticaster : SolmeTo._IOBRINO_GraphObjectEvents
    {
        /// <summary>
        /// Set once in the constructor and used by every event method, so the sink always reports
        /// to the wrapper that created it.
        /// </summary>
        private AxOBRINO_GraphObject parent;
        
        public AxOBRINO_GraphObjectEventMulticaster(AxOBRINO_GraphObject parent)
        {
            this.parent = parent;
        }
        
        /// <summary>
        /// A new empty EventArgs is made for each call, since the control passes no data with this
        /// event.
        /// </summary>
        public virtual void MouseUp()
        {
            System.EventArgs e = new System.EventArgs();
            // The sender is always the wrapper, not the sink, so handlers can cast sender to
            // AxOBRINO_GraphObject.
            this.parent.RaiseOnMouseUpEvent(parent, e);
        }
        
        /// <summary>
        /// Builds the event args in the same argument order the control uses, then raises on the
        /// parent.
        /// </summary>
        public virtual void MultiBandGraphicEQChange(short sChannel, object avnBands, object avfGains)
        {
            _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent e = new _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent(sChannel, avnBands, avfGains);
            this.parent.RaiseOnMultiBandGraphicEQChange(parent, e);
        }
        
        /// <summary>
        /// Builds the event args in the same argument order the control uses, then raises on the
        /// parent.
        /// </summary>
        public virtual void DynamicsBandGainChanged(short cChannel, short snDx, float fGain, bool bHighBand)
        {
            _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent e = new _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent(cChannel, snDx, fGain, bHighBand);
            this.parent.RaiseOnDynamicsBandGainChanged(parent, e);
        }
        
        /// <summary>
        /// Example of the flow: FilterQChanged(1, 2, 3, 0.7f) becomes args with sChannel 1, lType
        /// 2, snDx 3 and fQ 0.7. Handlers then receive the wrapper as sender along with those args.
        /// </summary>
        public virtual void FilterQChanged(short sChannel, int lType, short snDx, float fQ)
        {
            _IOBRINO_GraphObjectEvents_FilterQChangedEvent e = new _IOBRINO_GraphObjectEvents_FilterQChangedEvent(sChannel, lType, snDx, fQ);
            this.parent.RaiseOnFilterQChanged(parent, e);
        }
        
        /// <summary>
        /// Builds the event args in the same argument order the control uses, then raises on the
        /// parent.
        /// </summary>
        public virtual void FilterFrequencyChanged(short sChannel, int lType, short snDx, float fFrequency)
        {
            _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent e = new _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent(sChannel, lType, snDx, fFrequency);
            this.parent.RaiseOnFilterFrequencyChanged(parent, e);
        }
        
        /// <summary>
        /// Builds the event args in the same argument order the control uses, then raises on the
        /// parent.
        /// </summary>
        public virtual void FilterGainChanged(short sChannel, int lType, short snDx, float fGain)
        {
            _IOBRINO_GraphObjectEvents_FilterGainChangedEvent e = new _IOBRINO_GraphObjectEvents_FilterGainChangedEvent(sChannel, lType, snDx, fGain);
            this.parent.RaiseOnFilterGainChanged(parent, e);
        }
    }
    
    /// <summary>
    /// Each delegate gives one event its handler signature: the sender followed by that event's
    /// wrapper class. There is no shared EventArgs base.
    /// </summary>
    public delegate void _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler(object sender, _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEvent e);
    public delegate void _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler(object sender, _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEvent e);
    public delegate void _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler(object sender, _IOBRINO_GraphObjectEvents_FilterGainChangedEvent e);
    public delegate void _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler(object sender, _IOBRINO_GraphObjectEvents_FilterQChangedEvent e);
    public delegate void _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler(object sender, _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEvent e);
}
