/*
 * Lists the numeric message codes, then a change-kind enum and a meter callback signature. Codes
 * sit in blocks: channel-level gets from 10, graphic from 48, parametric from 64, dynamic from 80,
 * filter from 96 and memory from 112. A set code is its get partner plus 128, so GetGraphicChannel
 * 48 pairs with SetGraphicChannel 176. The Rapide names at the end reuse existing codes and add no
 * values.
 */
using System;

namespace DN9340Managed
{
    public enum DN9340Message
    {
        GetSetupHeritageChannel = 10,
        /// <summary>
        /// Implicit numbering runs on from here, with GetName at 16 and GetChannelLink at 17;
        /// inserting a member shifts every later implicit value and so changes the codes.
        /// </summary>
        GetMeters = 15,
        GetName,
        GetChannelLink,
        GetChannelBypass,
        GetGraphicBypass,
        GetParametricBypass,
        GetDynamicBypass,
        GetDynamicFilter,
        GetActiveChannel,
        GetChannelText,
        GetAllChannels,
        GetFrequencyMarkers,
        GetChannel,
        GetConsoleSelection,
        GetRapideActiveChannel,
        /// <summary>
        /// Jumps to 31, so code 30 is unused.
        /// </summary>
        GetRapideState = 31,
        /// <summary>
        /// Continues from 31: GetInputGain 32, GetInputDelay 33, GetGainAndDelay 34, matching
        /// SetChannelGain 160 through SetChannelGainAndDelay 162.
        /// </summary>
        GetInputGain,
        GetInputDelay,
        GetGainAndDelay,
        GetGraphicChannel = 48,
        GetGraphicActive,
        GetGraphicLevel,
        GetGraphicTypeQ,
        GetGraphicDisplay,
        GetGraphicAutoGainInOut,
        GetGraphicAutoGainLevel,
        GetGraphicAutoEQInOut,
        GetAllGraphic,
        /// <summary>
        /// Explicit 57 is also the implicit next value after GetAllGraphic (56), so the graphic
        /// block stays contiguous and its partner SetGlobalMode falls at 185.
        /// </summary>
        GetGlobalMode = 57,
        GetParametricChannel = 64,
        GetParametricInOut,
        GetParametricFreq,
        GetParametricLevel,
        GetParametricQ,
        GetParametricType,
        GetParametricDisplay,
        GetParametricSelected,
        GetDynamicChannel = 80,
        GetDynamicInOut,
        GetDynamicFreq,
        GetDynamicLevel,
        GetDynamicThresh,
        GetDynamicQ,
        GetDynamicAttackRelease,
        GetDynamicType,
        GetDynamicDisplay,
        GetFilterChannel = 96,
        GetSingleFilterData,
        /// <summary>
        /// Implicitly 98; it has no Get prefix but still pairs with SetFilterDisplay at 226.
        /// </summary>
        FilterDisplay,
        GetMemoryNameMsg = 112,
        GetUnitName,
        MsgReadUserMemory,
        MsgReadPresetMemory,
        /// <summary>
        /// Has no set partner, since nothing is 248.
        /// </summary>
        MsgNumPresets = 120,
        SetSetupHeritageChannel = 138,
        /// <summary>
        /// Has no get partner, since nothing is 12.
        /// </summary>
        MsgSetFunctionLocks = 140,
        SetMeters = 143,
        SetChannelLongName,
        SetChannelLink,
        SetChannelBypass,
        SetGraphicBypass,
        SetParametricBypass,
        SetDynamicBypass,
        SetFilterBypass,
        SetActiveChannel,
        SetChannelText,
        SetAllChannels,
        SetFrequencyMarkers,
        SetChannel,
        SetConsoleSelection,
        SetRapideActiveChannel,
        /// <summary>
        /// Jumps to 159, so code 158 is unused.
        /// </summary>
        SetMotorFader = 159,
        SetChannelGain,
        SetChannelDelay,
        SetChannelGainAndDelay,
        SetGraphicChannel = 176,
        SetGraphicInOut,
        SetGraphicLevel,
        SetGraphicTypeAndEQ,
        SetGraphicDisplay,
        SetAutoGainInOut,
        SetAutoGainLevel,
        SetAutoEQInOut,
        SetAllGraphic,
        SetGlobalMode,
        SetParametricChannel = 192,
        SetParametricInOut,
        SetParametricFrequency,
        SetParametricLevel,
        SetParametricQ,
        SetParametricType,
        SetParametricDisplay,
        /// <summary>
        /// Implicitly 199, the slot GetParametricSelected (71) plus 128 would take, so the get/set
        /// pairing ends here; MsgRemoveParametric follows at 200.
        /// </summary>
        MsgAddParametric,
        MsgRemoveParametric,
        SetDynamicChannel = 208,
        SetDynamicInOut,
        SetDynamicFreq,
        SetDynamicLevel,
        SetDynamicThreshold,
        SetDynamicQ,
        SetDynamicAttackRelease,
        SetDynamicType,
        SetDynamicDisplay,
        /// <summary>
        /// Implicitly 217; no get code at 89 pairs with it.
        /// </summary>
        SetDynamicAttackFlat,
        SetAllFilters = 224,
        SetFilter,
        SetFilterDisplay,
        SetMemoryName = 240,
        SetUnitName,
        MsgWriteUserMemory,
        MsgWritePresetMemory,
        MsgEraseFlash,
        /// <summary>
        /// Explicit 247, leaving 245 and 246 unused.
        /// </summary>
        MsgRecallMemoryName = 247,
        /// <summary>
        /// 255 is the highest value that fits in one byte.
        /// </summary>
        MsgInvalidMessage = 255,
        /// <summary>
        /// The Rapide remote's names for the codes it shares with the units: each sends the same
        /// payload as the unit message it stands for. The remote answers a GEQ request with the
        /// channel's band data under the same code, so BandChange is GetGraphicChannel too.
        /// </summary>
        RapideGEQLevelChange = SetGraphicLevel,
        RapideGEQSetAllFlat = SetAllGraphic,
        RapideGEQQChange = SetGraphicTypeAndEQ,
        RapideGEQAutoGainEnChange = SetAutoGainInOut,
        RapideGEQGainHPChange = SetAutoGainLevel,
        RapideGEQLongName = SetChannelText,
        RapideGEQNameGet = GetChannelText,
        /// <summary>
        /// An alias has the same value as its target, so ToString may return either name, and a
        /// switch that lists both names as case labels fails to compile.
        /// </summary>
        RapideBypassChange = SetGraphicBypass,
        RapideChannelSet = SetRapideActiveChannel,
        RapideGEQRequest = GetGraphicChannel,
        RapideGEQBandChange = GetGraphicChannel,
        RapideGetUnitAddress = GetRapideState,
        RapideChannelLink = SetChannelLink,
        RapideGEQGlobalSet = SetGlobalMode
    }

    /// <summary>
    /// Numbered 1 to 8 with no zero member, so default(RapideChange) equals none of the named
    /// values.
    /// </summary>
    public enum RapideChange
    {
        Level = 1,
        Names,
        Q,
        QType,
        AutoGainActive,
        AutoGainLevel,
        AutoEQ,
        Bypass
    }

    public delegate void MeterPacket(Int16 Address, byte[] Data);

}
