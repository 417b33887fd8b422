/*
 * Holds device settings in three shapes. DevMess keeps them keyed: string keys for the
 * channel-style lists, byte keys for boosters and input clip states, and int keys inside EqList.
 * DevPreset and McuPreset keep the same value types in plain arrays. DevFactory bundles preset
 * names, passwords, an array of DevPreset, one McuPreset and BootPreset. Nothing in these classes
 * converts between the keyed and array shapes. DevMess.Clone copies only the top level, so the
 * clone shares every dictionary and model object with its source: changing an entry through either
 * is seen by both, but replacing a property is not.
 */
namespace DevOpt
{
    public class DevMess : ICloneable
    {
        public bool Online { get; set; }
        public string DevName { get; set; }
        public string DevUnit { get; set; }
        public M_Info DevInfo { get; set; }
        public M_Pw DevPw { get; set; }
        public P_Info PstInfo { get; set; }
        public string[] PstNames { get; set; }
        public string[] PstPws { get; set; }
        public Dictionary<string, P_Gain> ChGainList { get; set; }
        public Dictionary<string, P_Delay> DelayList { get; set; }
        public P_DelayMode DelayMode { get; set; }
        /// <summary>
        /// Two levels: the outer string key picks a list and the inner int key picks one P_Eq in
        /// it; DevPreset.EqList holds the same values as a jagged array.
        /// </summary>
        public Dictionary<string, Dictionary<int, P_Eq>> EqList { get; set; }
        public Dictionary<string, P_Hlp> HpList { get; set; }
        public Dictionary<string, P_Hlp> LpList { get; set; }
        public Dictionary<string, P_OutMode> OutModeList { get; set; }
        /// <summary>
        /// Keyed by byte while each M_Booster also carries its own Index; nothing here keeps the
        /// key and the Index equal.
        /// </summary>
        public Dictionary<byte, M_Booster> BoosterList { get; set; }
        public M_Gain MainGain { get; set; }
        public M_RemDelay RemDelay { get; set; }
        public M_NoiseGate NoiseGate { get; set; }
        public M_InSrc InSrc { get; set; }
        public M_SrcVols SrcVols { get; set; }
        /// <summary>
        /// Two string keys deep; McuPreset.MixerList holds the same P_Mix gains as an array of
        /// arrays.
        /// </summary>
        public Dictionary<string, Dictionary<string, P_Mix>> MixList { get; set; }
        public M_SrcAtten SrcAtten { get; set; }
        public M_AsternVol AsternVol { get; set; }
        public M_Fc Fctr { get; set; }
        public Dictionary<string, P_Limit> LimitList { get; set; }
        public Dictionary<string, M_State> LmtStaList { get; set; }
        public Dictionary<string, M_Clip> ClipList { get; set; }
        public Dictionary<byte, M_State> InClipStaList { get; set; }
        public M_Vol Vol { get; set; }
        public Dictionary<string, M_Vol> ChVolList { get; set; }
        public M_SubVol SubVol { get; set; }
        public P_EqEff InEqEff { get; set; }
        public Dictionary<string, P_PhaseAng> PhaseAngList { get; set; }

        /// <summary>Shallow copy: the backup MainPage keeps while it builds a new model.</summary>
        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// One stored preset of channel settings in arrays; unlike DevMess it has no Online flag, no
    /// limiter or clip states and no volume readings beyond SubVol.
    /// </summary>
    public class DevPreset
    {
        public P_Gain[] ChGainList { get; set; }
        public P_Delay[] DelayList { get; set; }
        public string DevNmae { get; set; }
        public P_Hlp[] HpList { get; set; }
        public P_Hlp[] LpList { get; set; }
        /// <summary>
        /// A jagged array, so each inner array of P_Eq may have its own length.
        /// </summary>
        public P_Eq[][] EqList { get; set; }
        public string Proid { get; set; }
        public string Unit { get; set; }
        public M_SubVol SubVol { get; set; }
        public P_DelayMode DelayMode { get; set; }
        public P_OutMode[] OutModeList { get; set; }
        public P_PhaseAng[] PhaseAngList { get; set; }
        public P_Limit[] LimitList { get; set; }
        public P_EqEff InEqEff { get; set; }
    }

    public class McuPreset
    {
        public M_InSrc InSrc { get; set; }
        public M_SrcAtten SrcAtten { get; set; }
        public M_Gain MainGain { get; set; }
        public M_NoiseGate NoiseGate { get; set; }
        public M_RemDelay RemDelay { get; set; }
        public M_Booster[] BoosterList { get; set; }
        public M_AsternVol AsternVol { get; set; }
        public M_SrcVols SrcVols { get; set; }
        public P_Mix[][] MixerList { get; set; }
    }

    public class DevFactory
    {
        public string DevUint { get; set; }
        public string[] PresetNames { get; set; }
        public string[] PresetPws { get; set; }
        /// <summary>
        /// A whole array of presets shares the single McuPreset below; it is not held per preset.
        /// </summary>
        public DevPreset[] Presets { get; set; }
        public string ProId { get; set; }
        public McuPreset McuPreset { get; set; }
        public byte BootPreset { get; set; }
    }
}
