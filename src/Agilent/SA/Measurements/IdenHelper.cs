using Keysight.SA.Data;

using Agilent.SA.Measurements.Misc;

namespace Agilent.SA.Measurements
{
    /// <summary>
    /// The iDEN facts that the measurements' defaults follow: frequencies, widths, gating and
    /// triggering by slot format and WiDEN carrier configuration.
    /// </summary>
    public static class IdenHelper
    {
        // One iDEN carrier occupies a 25 kHz channel, and channels are spaced 25 kHz apart.
        private const double ChannelWidth = 25e3;

        // The 800 MHz band: outbound (base to mobile) from 851 MHz, inbound 45 MHz lower.
        private const double OutboundBandStart = 851e6;
        private const double DuplexSpacing = 45e6;

        // A 90 ms frame holds six 15 ms slots; an inbound burst fills one slot, and the gate
        // opens 1 ms into it for 13 ms, so it stays inside the burst.
        private const double GateDelay = 1e-3;
        private const double GateLength = 13e-3;

        // Magnitude trigger level, in dBm: above the noise floor, below an inbound burst.
        private const double TriggerLevel = -30;

        // The record starts 1 ms before the burst edge, so the whole burst is captured.
        private const double TrigDelayForPower = -1e-3;

        // After a trigger, none for 15 ms (one slot), so a burst triggers once.
        private const double TrigHoldOff = 15e-3;

        /// <summary>The center frequency step: one channel.</summary>
        public const double CenterFreqStep = ChannelWidth;

        private static IdenSlotFormat SlotFormat(IDataDictionary data)
        {
            return (IdenSlotFormat)((IEnumParameter)data[NameStringSharedIden.SlotFormat]).Value;
        }

        public static bool IsOutbound(IDataDictionary data)
        {
            IdenSlotFormat format = SlotFormat(data);
            return format == IdenSlotFormat.Out || format == IdenSlotFormat.OutNew61 || format == IdenSlotFormat.OutWiden;
        }

        public static bool IsInboundRandom(IDataDictionary data)
        {
            return SlotFormat(data) == IdenSlotFormat.InRand;
        }

        public static bool IsInboundReserved(IDataDictionary data)
        {
            IdenSlotFormat format = SlotFormat(data);
            return format == IdenSlotFormat.InRes || format == IdenSlotFormat.InResNew61
                || format == IdenSlotFormat.InResNew61_T || format == IdenSlotFormat.InResE61;
        }

        private static bool IsWiden(IDataDictionary data)
        {
            IdenSlotFormat format = SlotFormat(data);
            return format == IdenSlotFormat.InWiden || format == IdenSlotFormat.OutWiden;
        }

        /// <summary>The width of the WiDEN carrier group; 50 kHz outer spans a whole 100 kHz group.</summary>
        private static double GroupWidth(IDataDictionary data)
        {
            switch ((WidenCarrierConfig)((IEnumParameter)data[NameStringSharedIden.CarrierConfig]).Value)
            {
                case WidenCarrierConfig.W50kHz:
                    return 2 * ChannelWidth;
                case WidenCarrierConfig.W75kHz:
                    return 3 * ChannelWidth;
                case WidenCarrierConfig.W50kHzOuter:
                case WidenCarrierConfig.W100kHz:
                    return 4 * ChannelWidth;
                default:
                    return ChannelWidth;
            }
        }

        /// <summary>
        /// The band start of the link; a WiDEN group is centered above its first carrier.
        /// </summary>
        public static double GetCenterFrequency(IDataDictionary data)
        {
            double center = IsOutbound(data) ? OutboundBandStart : OutboundBandStart - DuplexSpacing;
            if (IsWiden(data))
                center += (GroupWidth(data) - ChannelWidth) / 2;
            return center;
        }

        /// <summary>The occupied width: one channel, or the WiDEN group.</summary>
        public static double GetSpan(IDataDictionary data)
        {
            return IsWiden(data) ? GroupWidth(data) : ChannelWidth;
        }

        public static double DefaultSpan(IDataDictionary data)
        {
            return GetSpan(data);
        }

        /// <summary>Inbound is bursts, so the spectrum is gated; outbound is continuous.</summary>
        public static bool UseGate(IDataDictionary data)
        {
            return !IsOutbound(data);
        }

        public static double GetGateDelay(IDataDictionary data)
        {
            return GateDelay;
        }

        public static double GetGateLen(IDataDictionary data)
        {
            return GateLength;
        }

        /// <summary>Inbound bursts trigger on their magnitude; outbound runs free.</summary>
        public static TriggerType GetTriggerType(IDataDictionary data)
        {
            return IsOutbound(data) ? TriggerType.FreeRun : TriggerType.Magnitude;
        }

        public static double DefaultTriggerLevel(IDataDictionary data)
        {
            return TriggerLevel;
        }

        public static double DefaultTrigDelayForPower
        {
            get { return TrigDelayForPower; }
        }

        public static double DefaultTrigHoldOff
        {
            get { return TrigHoldOff; }
        }
    }
}
