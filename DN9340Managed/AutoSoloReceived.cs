/*
 * Declares the callback shape for auto-solo events: a channel index plus a mode option.
 */
using System;

namespace DN9340Managed
{
    public delegate void AutoSoloReceived( Int16 ChannelIndex, KT_STSModeOption Option);

}
