/*
 * Adapts the generic monitor spectrum measurement to IDEN. IdenMonitorSpectrum sets IDEN defaults
 * for gate, frequency and span parameters at initialization, swaps in IDEN state factories, marks
 * three trigger sources unsupported, and registers dependency infos that tie gate state, length
 * and delay to the slot format. Each gate dep info names IdenSlotFmtDepInfo as its superior. In
 * Adjust, it recomputes its target from the whole data dictionary through the same IdenHelper
 * calls that supply the initial defaults. IdenSlotFmtDepInfo and WidenCarrierDepInfo only wrap the
 * slot-format and carrier-config parameters so that they take part in dependency resolution.
 */
using System;

using Keysight.SA.Data;

using Agilent.SA.Application;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.Misc;
using Agilent.SA.Types;

using Common.DR;

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    #region IdenSpecGateStateDepInfo class
    internal class IdenSpecGateStateDepInfo : DataObjDepInfo
    {
        /// <summary>
        /// Listing IdenSlotFmtDepInfo as a superior places this dep info under the slot-format
        /// parameter's dep info within the resolver.
        /// </summary>
        private static Type[] m_superiors = new Type[] { 
            typeof( IdenSlotFmtDepInfo ),
        };

        private IdenMonitorSpectrum _meas;
        private IEnumParameter _slotFmt;
        private IEnumParameter _carrConf;
        private IBooleanParameter _gateState;

        /// <summary>
        /// GateState is looked up by name and cast, so the dictionary must already hold a boolean
        /// parameter under that key when this constructor runs.
        /// </summary>
        public IdenSpecGateStateDepInfo(IdenMonitorSpectrum meas) : 
            base((IBooleanParameter)meas.DataDictionary["GateState"], 
                meas.DataDictionary, m_superiors)
        {
            _meas = meas;

            _slotFmt = _data[NameStringSharedIden.SlotFormat] as IEnumParameter;
            _carrConf = _data[NameStringSharedIden.CarrierConfig] as IEnumParameter;

            _gateState = _data["GateState"] as IBooleanParameter;
        }

        public override void Adjust()
        {
            base.Adjust();

            // Base adjustment runs first. The gate state is then overwritten from
            // IdenHelper.UseGate, which reads the whole dictionary, so for the same settings it
            // matches the default chosen in InitializeDataObjects.
            _gateState.Value = IdenHelper.UseGate(_data);
        }
    }
    #endregion

    #region IdenSpecGateLengthDepInfo class
    internal class IdenSpecGateLengthDepInfo : DataObjDepInfo
    {
        private static Type[] m_superiors = new Type[] { 
            typeof( IdenSlotFmtDepInfo ),
        };

        private IdenMonitorSpectrum _meas;
        private IEnumParameter _slotFmt;
        private IEnumParameter _carrConf;
        private ITimeParameter _gateLen;

        public IdenSpecGateLengthDepInfo(IdenMonitorSpectrum meas) :
            base((ITimeParameter)meas.DataDictionary["GateLength"],
                meas.DataDictionary, m_superiors)
        {
            _meas = meas;

            _slotFmt = _data[NameStringSharedIden.SlotFormat] as IEnumParameter;
            _carrConf = _data[NameStringSharedIden.CarrierConfig] as IEnumParameter;
            _gateLen = _data["GateLength"] as ITimeParameter;
        }

        public override void Adjust()
        {
            base.Adjust();

            // This follows the same pattern as the gate-state dep info: gate length is recomputed
            // from the dictionary through IdenHelper.GetGateLen, the same source as its initial
            // default.
            _gateLen.Value = IdenHelper.GetGateLen( _data );
        }
    }
    #endregion

    #region IdenSpecGateDelayDepInfo class
    internal class IdenSpecGateDelayDepInfo : DataObjDepInfo
    {
        private static Type[] m_superiors = new Type[] { 
            typeof( IdenSlotFmtDepInfo ),
        };

        private IdenMonitorSpectrum _meas;
        private IEnumParameter _slotFmt;
        private IEnumParameter _carrConf;
        private ITimeParameter _gateDelay;

        public IdenSpecGateDelayDepInfo(IdenMonitorSpectrum meas) :
            base((ITimeParameter)meas.DataDictionary["GateDelay"],
                meas.DataDictionary, m_superiors)
        {
            _meas = meas;

            _slotFmt = _data[NameStringSharedIden.SlotFormat] as IEnumParameter;
            _carrConf = _data[NameStringSharedIden.CarrierConfig] as IEnumParameter;
            _gateDelay = _data["GateDelay"] as ITimeParameter;
        }

        public override void Adjust()
        {
            base.Adjust();

            // Gate delay follows IdenHelper.GetGateDelay, the same call used for its initial
            // default.
            _gateDelay.Value = IdenHelper.GetGateDelay( _data );
        }
    }
    #endregion

    #region IdenSlotFmtDepInfo class
    internal class IdenSlotFmtDepInfo : DataObjDepInfo
    {
        private IdenMonitorSpectrum _meas;

        /// <summary>
        /// This dep info has no superiors and no Adjust override. It wraps the slot-format
        /// parameter so the gate dep infos can name its type as their superior.
        /// </summary>
        public IdenSlotFmtDepInfo(IdenMonitorSpectrum meas) :
            base((IEnumParameter)meas.DataDictionary[NameStringSharedIden.SlotFormat],
                meas.DataDictionary)
        {
            _meas = meas;
        }
    }
    #endregion

    #region WidenCarrierDepInfo class
    internal class WidenCarrierDepInfo : DataObjDepInfo
    {
        private IdenMonitorSpectrum _meas;

        /// <summary>
        /// Wraps the carrier-config parameter in the resolver, with no adjustment of its own.
        /// </summary>
        public WidenCarrierDepInfo(IdenMonitorSpectrum meas) :
            base((IEnumParameter)meas.DataDictionary[NameStringSharedIden.CarrierConfig],
                meas.DataDictionary)
        {
            _meas = meas;
        }
    }
    #endregion

    internal class IdenMonitorSpectrum : MonitorSpecMeasurement
    {
        # region Constructor
        public IdenMonitorSpectrum(IApplication parent, Xsa.Measurement.Core.IMeasConfig measConfig) :
            base(parent, measConfig, MeasMode.Basic)
        {
        }
        #endregion


        #region Override Functions
        protected override void InitializeDataObjects()
        {
            // Base initialization provides the gate, frequency and span parameters. Each step
            // below replaces a default and then copies it into Value, so the current setting
            // matches the new IDEN default at once.
            base.InitializeDataObjects();

            m_gateState.DefaultValue = IdenHelper.UseGate( DataDictionary );
            m_gateState.Value = m_gateState.DefaultValue;

            m_gateSweepTime.DefaultValue = DefaultGateSweepTime;
            m_gateSweepTime.Value = m_gateSweepTime.DefaultValue;

            m_gateSource.DefaultValue = DefaultGateType;
            m_gateSource.Value = m_gateSource.DefaultValue;

            m_gateDelay.DefaultValue = IdenHelper.GetGateDelay( DataDictionary );
            m_gateDelay.Value = m_gateDelay.DefaultValue;

            m_gateLength.DefaultValue = IdenHelper.GetGateLen( DataDictionary );
            m_gateLength.Value = m_gateLength.DefaultValue;

            // Center frequency, gate state, gate delay, gate length and span defaults come from
            // IdenHelper reading the current dictionary, so they reflect the slot format in effect
            // when initialization runs.
            m_centerFrequency.DefaultValue = IdenHelper.GetCenterFrequency( DataDictionary );
            m_centerFrequency.Value = m_centerFrequency.DefaultValue;

            // Auto step is turned off so that the fixed IdenHelper.CenterFreqStep set next is the
            // step actually used.
            m_centerFreqStepAuto.DefaultValue = false;
            m_centerFreqStepAuto.Value = m_centerFreqStepAuto.DefaultValue;

            m_centerFreqStep.DefaultValue = IdenHelper.CenterFreqStep;
            m_centerFreqStep.Value = m_centerFreqStep.DefaultValue;

            m_span.DefaultValue = IdenHelper.DefaultSpan( DataDictionary );
            m_span.Value = m_span.DefaultValue;

            m_gateView.DefaultValue = false;
            m_gateView.Value = m_gateView.DefaultValue;

            // There is no default value for this one, so set it here
            IEnumParameter gateDelayCompensation = DataDictionary.SafeGet( "GateDelayCompensation" ) as IEnumParameter;
            // A null here, from a missing key or from a parameter that is not an enum, skips
            // setting the compensation default.
            if ( gateDelayCompensation != null )
            {
                gateDelayCompensation.DefaultValue = GateDelayCompensation.None;
                gateDelayCompensation.Value = gateDelayCompensation.DefaultValue;
            }
        }

        protected override void AddStateFactories(StateFactoryManager manager)
        {
            base.AddStateFactories(manager);

            // The removal follows the base call, so a shared frequency factory registered there is
            // dropped and replaced by the monitor-spectrum frequency/span factory added next.
            manager.Remove("SharedFreqStateFactory");

            manager.Add(new MonitorSpecFreqSpanParamStateFactory(DataDictionary, ParentApplication, 
                false, null), true);

            manager.Add(new IdenMonitorSpectrumVsaStateFactory(), true);

            // IdenVectorMeasurement registers the same SharedIdenStateFactory type, so both IDEN
            // measurements share this factory type.
            manager.Add(new SharedIdenStateFactory(), true);
        }

        protected override void AddDependencyInfos()
        {
            base.AddDependencyInfos();
            // The slot-format and carrier-config wrappers are added before the gate dep infos that
            // name IdenSlotFmtDepInfo as superior. The span and center-frequency dep infos follow.
            _dependencyResolver.Add(new IdenSlotFmtDepInfo(this));
            _dependencyResolver.Add( new WidenCarrierDepInfo( this ) );
            _dependencyResolver.Add( new IdenSpecGateStateDepInfo( this ) );
            _dependencyResolver.Add( new IdenSpecGateLengthDepInfo( this ) );
            _dependencyResolver.Add( new IdenSpecGateDelayDepInfo( this ) );
            _dependencyResolver.Add(new IdenSpecSpanDepInfo(this));
            _dependencyResolver.Add(new IdenMonitorSpecVsaCenterFreqDepInfo(this));
            _dependencyResolver.Add(new IdenSpecCenterFreqDepInfo(this));
        }

        protected override void SetSupportedTriggerSource()
        {
            base.SetSupportedTriggerSource();

            // After the base fills in the supported sources, Periodic, External1 and Alternate are
            // marked unsupported for this measurement.
            TriggerUtils.SetMeasurementSupportsTriggerSource(DataDictionary, TriggerSource.Periodic, false);
            TriggerUtils.SetMeasurementSupportsTriggerSource(DataDictionary, TriggerSource.External1, false);
            TriggerUtils.SetMeasurementSupportsTriggerSource(DataDictionary, TriggerSource.Alternate, false);
        }

        protected override void AddExternalGainDependencyInfo()
        {
            m_useExtGainBtsMs = false; // applicable to Monitor Spectrum in BTS mode - set to false for IDEN
            // This override does not call the base method, so these two dep infos take the place
            // of the base registrations. The abort-and-restart dep info lists ExtGainPreampDepInfo
            // as its superior.
            _dependencyResolver.Add(new ExtGainPreampDepInfo(DataDictionary));
            _dependencyResolver.Add(new ExtGainAbortAndRestartDepInfo(this,
                m_useExtGainBtsMs, new Type[] { typeof(ExtGainPreampDepInfo) }));
        }
        #endregion


        #region Helper Functions

        private bool IsInboundRandom
        {
            // These slot-format predicates delegate to IdenHelper, so each access reads the live
            // dictionary.
            get { return IdenHelper.IsInboundRandom( DataDictionary ); }
        }

        private bool IsInboundReserved
        {
            get { return IdenHelper.IsInboundReserved( DataDictionary ); }
        }

        private bool IsOutbound
        {
            get { return IdenHelper.IsOutbound( DataDictionary ); }
        }

        #endregion


        #region Local Constants
        private double DefaultGateSweepTime
        {
            // Gate sweep time default, applied in InitializeDataObjects.
            get { return 0.025; }
        }

        public static TriggerSource DefaultGateType
        {
            // Public and static so the RF burst default can be read without an instance.
            // InitializeDataObjects applies it as the gate-source default.
            get { return TriggerSource.RFBurst; }
        }
        #endregion
    }
}
