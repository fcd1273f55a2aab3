// Stand-in for the host program's measurement library: the VSA and monitor spectrum measurement
// bases, their parameters and the names they are kept under.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Agilent.Physics;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.Misc;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;
using Common.DR;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Xsa.Measurement.Core
{
    public interface IMeasConfig
    {
        string Name { get; }
    }

    /// <summary>What the mode file says of one measurement.</summary>
    public class VsaBaseMeasConfig : IMeasConfig
    {
        public VsaBaseMeasConfig(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace Agilent.Physics
{
    /// <summary>The hardware request factory; there is no hardware here.</summary>
    public class PhysicsRequestFactory
    {
    }
}

namespace Agilent.SA.InstInterfaces
{
    public interface IMessageService
    {
    }

    public class MessageService : IMessageService
    {
    }
}

namespace Agilent.SA.Types
{
    public enum ExtGain { Preamp, Ms, Bts }
    public enum AppLicenseLevel { Basic }
    public enum TriggerSource { Video, External1, Periodic, RFBurst, Alternate }
    public enum GateDelayCompensation { None, Auto }
    public enum MeasMode { Basic }
}

namespace Agilent.SA.Measurements.Misc
{
    public enum TriggerType { FreeRun, Magnitude }
    public enum TriggerHoldoffType { Off, PulseWidth, TimeDelay }
    public enum FftWindowType { Hanning, Flattop }

    public static class TriggerUtils
    {
        public const string SupportedSources = "SupportedTriggerSources";

        public static void SetMeasurementSupportsTriggerSource(IDataDictionary data, TriggerSource source, bool supported)
        {
            List<TriggerSource> sources = (List<TriggerSource>)data[SupportedSources];
            sources.Remove(source);
            if (supported)
                sources.Add(source);
        }
    }

    /// <summary>A node for the preamp external gain of the application.</summary>
    public class ExtGainPreampDepInfo : DataObjDepInfo
    {
        public ExtGainPreampDepInfo(IDataDictionary data) : base(data["ExtGainPreampDb"] as IParameter, data)
        {
        }
    }

    /// <summary>Aborts and restarts a running or paused measurement when an external gain above it changes.</summary>
    public class ExtGainAbortAndRestartDepInfo : DataObjDepInfo
    {
        private readonly MeasurementBase _meas;

        public ExtGainAbortAndRestartDepInfo(MeasurementBase meas, bool useBtsMs, Type[] superiors)
            : base(null, meas.DataDictionary, superiors)
        {
            _meas = meas;
        }

        public override void Adjust()
        {
            if (_meas.State != MeasState.Idle)
                _meas.Start();
        }
    }
}

namespace Agilent.SA.Measurements.VSA
{
    public enum SpectrumOrderType { Normal, Invert }
    public enum FixedEQMode { Off, Normal, Invert }
    public enum RegisterNum { D1, D2, D3, D4, D5, D6 }

    public static class NameStringMeas
    {
        public const string InputCenter = "Input Center";
        public const string InputCenterStep = "Input Center Step";
        public const string InputCenterStepAuto = "Input Center Step Auto";
        public const string InputSpan = "Input Span";
        public const string ResBW = "Res BW";
        public const string TimeMainLength = "Main Time Length";
        public const string TriggerType = "Trigger Type";
        public const string TriggerMagLevel = "Trigger Mag Level";
        public const string MirrorSpectrum = "Mirror Spectrum";
        public const string EqualizeReg = "Equalize Register";
    }

    public static class NameStringNewMeas
    {
        public const string FixedEQMode = "Fixed EQ Mode";
        public const string FftWindowType = "FFT Window";
        public const string TriggerVidDelayEnable = "Video Trigger Delay Enable";
        public const string TriggerVidDelay = "Video Trigger Delay";
        public const string TriggerVidHoldoffEnable = "Video Trigger Holdoff Enable";
        public const string TriggerVidHoldoffType = "Video Trigger Holdoff Type";
        public const string TriggerVidHoldoff = "Video Trigger Holdoff";
    }

    public static class NameStringRecord
    {
        public const string RecTrigType = "Record Trigger Type";
        public const string RecTrigDelayEnable = "Record Trigger Delay Enable";
        public const string RecTrigDelayMxa = "Record Trigger Delay";
        public const string RecTrigHoldoffEnable = "Record Trigger Holdoff Enable";
        public const string RecTrigHoldoffType = "Record Trigger Holdoff Type";
        public const string RecTrigHoldoffMxa = "Record Trigger Holdoff";
        public const string RecTrigMagLevel = "Record Trigger Mag Level";
    }

    public static class NameStringApp
    {
        public const string NumDataRegisters = "Num Data Registers";
        public const string StepDataRegisters = "Step Data Registers";
        public const string PlaybackEnabled = "Playback Enabled";
        public const string LicenseLevel = "License Level";
    }

    public static class NameStringMarker
    {
        public const string NumMarkers = "Num Markers";
    }

    public static class NameStringTrace
    {
        public const string NumTraces = "Num Traces";
    }

    public static class NameStringMeasBar
    {
        public const string RadioStandard = "Radio Std: ";
    }

    /// <summary>How the data register number steps: one register after another, up to Count.</summary>
    public class DataRegistersStep
    {
        public DataRegistersStep(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    /// <summary>The parameters of a VSA measurement.</summary>
    internal class VsaStateFactory : StateFactoryBase
    {
        private readonly IParameter[] _params =
        {
            Make<FrequencyParameter>(NameStringMeas.InputCenter, 1e9),
            Make<FrequencyParameter>(NameStringMeas.InputCenterStep, 1e6),
            Make<BooleanParameter>(NameStringMeas.InputCenterStepAuto, true),
            Make<FrequencyParameter>(NameStringMeas.InputSpan, 10e6),
            Make<FrequencyParameter>(NameStringMeas.ResBW, 3e3),
            Make<TimeParameter>(NameStringMeas.TimeMainLength, 1e-3),
            Make<EnumParameter<TriggerType>>(NameStringMeas.TriggerType, TriggerType.FreeRun),
            Make<DoubleParameter>(NameStringMeas.TriggerMagLevel, 0.0),
            Make<EnumParameter<SpectrumOrderType>>(NameStringMeas.MirrorSpectrum, SpectrumOrderType.Normal),
            Make<EnumParameter<RegisterNum>>(NameStringMeas.EqualizeReg, RegisterNum.D1),
            Make<EnumParameter<FixedEQMode>>(NameStringNewMeas.FixedEQMode, FixedEQMode.Off),
            Make<EnumParameter<FftWindowType>>(NameStringNewMeas.FftWindowType, FftWindowType.Hanning),
            Make<BooleanParameter>(NameStringNewMeas.TriggerVidDelayEnable, false),
            Make<TimeParameter>(NameStringNewMeas.TriggerVidDelay, 0.0),
            Make<BooleanParameter>(NameStringNewMeas.TriggerVidHoldoffEnable, false),
            Make<EnumParameter<TriggerHoldoffType>>(NameStringNewMeas.TriggerVidHoldoffType, TriggerHoldoffType.Off),
            Make<TimeParameter>(NameStringNewMeas.TriggerVidHoldoff, 0.0),
            Make<EnumParameter<TriggerType>>(NameStringRecord.RecTrigType, TriggerType.FreeRun),
            Make<BooleanParameter>(NameStringRecord.RecTrigDelayEnable, false),
            Make<TimeParameter>(NameStringRecord.RecTrigDelayMxa, 0.0),
            Make<BooleanParameter>(NameStringRecord.RecTrigHoldoffEnable, false),
            Make<EnumParameter<TriggerHoldoffType>>(NameStringRecord.RecTrigHoldoffType, TriggerHoldoffType.Off),
            Make<TimeParameter>(NameStringRecord.RecTrigHoldoffMxa, 0.0),
            Make<DoubleParameter>(NameStringRecord.RecTrigMagLevel, 0.0),
        };

        public VsaStateFactory() : base("VsaStateFactory")
        {
        }
    }

    public abstract class VsaMeasurementBase : MeasurementBase
    {
        protected VsaMeasurementBase(IApplication parent, IMeasConfig config) : base(parent, config)
        {
        }

        /// <summary>The input keys that every measurement of an application keeps equal.</summary>
        public static NameValueCollection SharingCollection(IDataDictionary data)
        {
            return new NameValueCollection { { NameStringMeas.InputCenter, NameStringMeas.InputCenter } };
        }
    }
}

namespace Agilent.SA.Measurements.Vector
{
    public class VectorMeasurement : VsaMeasurementBase
    {
        public const string MeasName = "VECT";

        public VectorMeasurement(PhysicsRequestFactory phys, IApplication parentApp, IMessageService msgService,
            VsaBaseMeasConfig measConfig) : base(parentApp, measConfig)
        {
        }

        public override void Initialize()
        {
            StateFactoryManager manager = new StateFactoryManager(ParentApplication);
            CreateStateFactory(manager);
            manager.Apply(DataDictionary);
            ConnectRelatedDataObjects();
            MeasurementBeforeInitialize();
        }

        protected virtual void CreateStateFactory(StateFactoryManager factoryManager)
        {
            factoryManager.Add(new VsaStateFactory(), false);
        }

        protected virtual void ConnectRelatedDataObjects()
        {
        }

        public virtual void MeasurementBeforeInitialize()
        {
        }
    }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    /// <summary>Center frequency, span and their step.</summary>
    public class MonitorSpecFreqSpanParamStateFactory : StateFactoryBase
    {
        private readonly IParameter[] _params =
        {
            Make<FrequencyParameter>("Center Frequency", 1e9),
            Make<FrequencyParameter>("Span", 10e6),
            Make<BooleanParameter>("CenterFreqStepAuto", true),
            Make<FrequencyParameter>("CenterFreqStep", 1e6),
        };

        public MonitorSpecFreqSpanParamStateFactory(IDataDictionary data, IApplication app, bool basic, object owner)
            : base("MonitorSpecFreqSpanParamStateFactory")
        {
        }

        internal MonitorSpecFreqSpanParamStateFactory(string name) : base(name)
        {
        }
    }

    /// <summary>The gated sweep parameters of the monitor spectrum.</summary>
    internal class MonitorSpecGateStateFactory : StateFactoryBase
    {
        private readonly IParameter[] _params =
        {
            Make<BooleanParameter>("GateState", false),
            Make<TimeParameter>("GateSweepTime", 0.1),
            Make<EnumParameter<TriggerSource>>("GateSource", TriggerSource.Video),
            Make<TimeParameter>("GateDelay", 0.0),
            Make<TimeParameter>("GateLength", 1e-3),
            Make<BooleanParameter>("GateView", true),
            Make<EnumParameter<GateDelayCompensation>>("GateDelayCompensation", GateDelayCompensation.Auto),
        };

        public MonitorSpecGateStateFactory() : base("MonitorSpecGateStateFactory")
        {
        }
    }

    public abstract class MonitorSpecMeasurement : MeasurementBase
    {
        protected IBooleanParameter m_gateState;
        protected ITimeParameter m_gateSweepTime;
        protected IEnumParameter<TriggerSource> m_gateSource;
        protected ITimeParameter m_gateDelay;
        protected ITimeParameter m_gateLength;
        protected IBooleanParameter m_gateView;
        protected IFrequencyParameter m_centerFrequency;
        protected IBooleanParameter m_centerFreqStepAuto;
        protected IFrequencyParameter m_centerFreqStep;
        protected IFrequencyParameter m_span;
        protected bool m_useExtGainBtsMs = true;

        protected MonitorSpecMeasurement(IApplication parent, IMeasConfig measConfig, MeasMode mode)
            : base(parent, measConfig)
        {
        }

        public override void Initialize()
        {
            StateFactoryManager manager = new StateFactoryManager(ParentApplication);
            AddStateFactories(manager);
            manager.Apply(DataDictionary);
            InitializeDataObjects();
            AddDependencyInfos();
            AddExternalGainDependencyInfo();
            SetSupportedTriggerSource();
        }

        protected virtual void AddStateFactories(StateFactoryManager manager)
        {
            manager.Add(new MonitorSpecGateStateFactory(), false);
            manager.Add(new MonitorSpecFreqSpanParamStateFactory("SharedFreqStateFactory"), true);
        }

        protected virtual void InitializeDataObjects()
        {
            IDataDictionary d = DataDictionary;
            m_gateState = d["GateState"] as IBooleanParameter;
            m_gateSweepTime = d["GateSweepTime"] as ITimeParameter;
            m_gateSource = d["GateSource"] as IEnumParameter<TriggerSource>;
            m_gateDelay = d["GateDelay"] as ITimeParameter;
            m_gateLength = d["GateLength"] as ITimeParameter;
            m_gateView = d["GateView"] as IBooleanParameter;
            m_centerFrequency = d["Center Frequency"] as IFrequencyParameter;
            m_centerFreqStepAuto = d["CenterFreqStepAuto"] as IBooleanParameter;
            m_centerFreqStep = d["CenterFreqStep"] as IFrequencyParameter;
            m_span = d["Span"] as IFrequencyParameter;
        }

        protected virtual void AddDependencyInfos()
        {
        }

        protected virtual void AddExternalGainDependencyInfo()
        {
        }

        protected virtual void SetSupportedTriggerSource()
        {
            DataDictionary.Add(TriggerUtils.SupportedSources,
                Enum.GetValues(typeof(TriggerSource)).Cast<TriggerSource>().ToList());
        }
    }
}
