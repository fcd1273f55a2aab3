using Keysight.SA.Data;

using Agilent.SA.Application;

namespace Agilent.SA.Measurements
{
    /// <summary>
    /// iDEN slot formats: inbound (mobile to base) reserved and random access, the 6:1 interleave
    /// variants, and outbound (base to mobile); the WiDEN formats join several carriers.
    /// </summary>
    public enum IdenSlotFormat { InRes, InRand, InResNew61, InResNew61_T, InResE61, InWiden, Out, OutNew61, OutWiden }

    /// <summary>
    /// WiDEN carrier groups of adjacent 25 kHz carriers; W50kHzOuter is the two outer carriers of
    /// a 100 kHz group.
    /// </summary>
    public enum WidenCarrierConfig { W25kHz, W50kHz, W50kHzOuter, W75kHz, W100kHz }

    public enum IdenFormat { QPSK, QAM16, QAM64 }

    /// <summary>Keys of the iDEN setup that every measurement of the mode shares.</summary>
    public static class NameStringSharedIden
    {
        public const string SlotFormat = "SlotFormat";
        public const string CarrierConfig = "CarrierConfig";
        public const string ModType = "ModType";
        public const string ColorCode = "ColorCode";
    }

    /// <summary>The iDEN setup: added shared, so all measurements hold the same parameters.</summary>
    public class SharedIdenStateFactory : StateFactoryBase
    {
        private EnumParameter<IdenSlotFormat> _slotFormat = Make<EnumParameter<IdenSlotFormat>>(NameStringSharedIden.SlotFormat, IdenSlotFormat.InRes);
        private EnumParameter<WidenCarrierConfig> _carrierConfig = Make<EnumParameter<WidenCarrierConfig>>(NameStringSharedIden.CarrierConfig, WidenCarrierConfig.W25kHz);
        private EnumParameter<IdenFormat> _modType = Make<EnumParameter<IdenFormat>>(NameStringSharedIden.ModType, IdenFormat.QAM16);
        private DoubleParameter _colorCode = Make<DoubleParameter>(NameStringSharedIden.ColorCode, 0.0);

        public SharedIdenStateFactory() : base("SharedIdenStateFactory")
        {
            _slotFormat.DisplayName = "Slot Format";
            _carrierConfig.DisplayName = "Carrier Config";
            _modType.DisplayName = "Modulation";
            _colorCode.DisplayName = "Color Code";
        }
    }
}
