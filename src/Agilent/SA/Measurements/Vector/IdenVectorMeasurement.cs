/*
 * Configures the IDEN vector measurement and its view. IdenVectorMeasurement registers the shared
 * IDEN state factory, makes slot format and carrier configuration pure superior parameters, and
 * attaches dep infos that recompute input center frequency and span from those two. Before
 * initialization, it sets IDEN defaults for the FFT window, span, time length, resolution
 * bandwidth, and both the record and the measurement trigger settings, all under the _ctrlSync
 * lock. A preset restores the RBW default, and each Start reapplies the trigger defaults.
 * IdenVectorMeasViewContainer only supplies an IDEN measurement bar.
 */
using System;

using Keysight.SA.Data;

using Agilent.Physics;

using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.Vector;

using Agilent.SA.Measurements.Misc;

using Common.DR;

using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.Vector
{
	public class IdenVectorMeasurement : VectorMeasurement
	{

        #region Constructor

        /// <summary>
        /// Constructs an IdenVectorMeasurement instance.
        /// </summary>
        /// <param name="measConfig">The Measurement Configuration instance.</param>
        public IdenVectorMeasurement( PhysicsRequestFactory phys, IApplication parentApp, IMessageService msgService, VsaBaseMeasConfig measConfig ) : 
            base( phys, parentApp, msgService, measConfig )
        {
        }

        #endregion


        /// <summary>
        /// Creates the state factories.
        /// </summary>
        /// <param name="factoryManager">The <see cref="StateFactoryManager"/> instance.</param>
        protected override void CreateStateFactory(StateFactoryManager factoryManager)
        {
            // Base factories are added first, and then SharedIdenStateFactory, the same type
            // IdenMonitorSpectrum registers.
            base.CreateStateFactory(factoryManager);

            factoryManager.Add(new SharedIdenStateFactory(), true);
        }

        protected override void ConnectRelatedDataObjects()
        {
            base.ConnectRelatedDataObjects();


            // changing of this to a superior param changes the source of the control objects.
            // doing it this way prevents it from being overriden elsewhere.  (ex. in the ModeSetupPanel)
            DependencyResolver.Add(new PureSuperiorDepInfo(DataDictionary,
                DataDictionary.SafeGet<IParameter>(NameStringSharedIden.SlotFormat)));
            // Carrier configuration gets the same pure-superior treatment as slot format.
            DependencyResolver.Add(new PureSuperiorDepInfo(DataDictionary,
                DataDictionary.SafeGet<IParameter>(NameStringSharedIden.CarrierConfig)));

            // The center-frequency and span dep infos both receive the slot-format and
            // carrier-config keys as their dependencies, and each recomputes its target through
            // IdenHelper.
            DependencyResolver.Add(new IdenVectorCenterFrequencyDepInfo(this,
                DataDictionary.SafeGet<IParameter>(NameStringMeas.InputCenter),
                new string[] { NameStringSharedIden.SlotFormat, NameStringSharedIden.CarrierConfig }));
            DependencyResolver.Add(new IdenVectorSpanDepInfo(this,
                DataDictionary.SafeGet<IParameter>(NameStringMeas.InputSpan),
                new string[] { NameStringSharedIden.SlotFormat, NameStringSharedIden.CarrierConfig }));
        }

        private void InitializeMeas()
        {
            // Holding _ctrlSync keeps window, span and trigger setup from interleaving with Start,
            // which takes the same lock.
            lock (_ctrlSync)
            {
                InitializeWindow();
                InitializeSpan();
                InitializeTrigger();
            }
        }

        /// <summary>
        /// The span default comes from IdenHelper.DefaultSpan for the current settings. Time length
        /// and RBW get the fixed zoom defaults 0.016 and 138.44 defined below.
        /// </summary>
        internal void InitializeSpan()
        {
            IFrequencyParameter span = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.InputSpan);
            span.DefaultValue = IdenHelper.DefaultSpan(DataDictionary);
            span.Value = span.DefaultValue;

            ITimeParameter timeLen = DataDictionary[NameStringMeas.TimeMainLength] as ITimeParameter;
            timeLen.DefaultValue = DefaultMainTime;
            timeLen.Value = timeLen.DefaultValue;

            IFrequencyParameter resBW = DataDictionary[NameStringMeas.ResBW] as IFrequencyParameter;
            resBW.DefaultValue = DefaultResBW;
            resBW.Value = resBW.DefaultValue;
        }

        protected override void OnPresetted(object sender, System.EventArgs e)
        {
            // Base preset runs first. The RBW default and value are then rewritten, so a preset
            // ends at 138.44 rather than the general default.
            base.OnPresetted(sender, e);

            // don't use the general default, use our default
            IFrequencyParameter resBW = DataDictionary[NameStringMeas.ResBW] as IFrequencyParameter;
            resBW.DefaultValue = DefaultResBW;
            resBW.Value = DefaultResBW; // because we don't know if resBW was found after the original default from dll>cfg>xml was found
        }

        /// <summary>
        /// Sets two parallel groups of trigger defaults, the record (Rec) keys and the measurement
        /// video-trigger keys. In both, trigger type comes from IdenHelper.GetTriggerType, delay is
        /// enabled with DefaultTrigDelayForPower, and holdoff is enabled with DefaultTrigHoldOff.
        /// The groups differ only in holdoff type: PulseWidth for the record trigger and TimeDelay
        /// for the video trigger. The three locals are reused for each parameter in turn.
        /// </summary>
        internal void InitializeTrigger()
        {
            IDataDictionary dd = DataDictionary;

            IEnumParameter trigType = dd[NameStringRecord.RecTrigType] as IEnumParameter;
            trigType.DefaultValue = IdenHelper.GetTriggerType(DataDictionary);
            trigType.Value = trigType.DefaultValue;

            IBooleanParameter trigEnable = dd[NameStringRecord.RecTrigDelayEnable] as IBooleanParameter;
            trigEnable.DefaultValue = true;
            trigEnable.Value = trigEnable.DefaultValue;

            IDoubleParameter trigTime = dd[NameStringRecord.RecTrigDelayMxa] as IDoubleParameter;
            trigTime.DefaultValue = IdenHelper.DefaultTrigDelayForPower;
            trigTime.Value = trigTime.DefaultValue;

            trigEnable = dd[NameStringRecord.RecTrigHoldoffEnable] as IBooleanParameter;
            trigEnable.DefaultValue = true;
            trigEnable.Value = trigEnable.DefaultValue;

            trigType = dd[NameStringRecord.RecTrigHoldoffType] as IEnumParameter;
            trigType.DefaultValue = TriggerHoldoffType.PulseWidth;
            trigType.Value = trigType.DefaultValue;

            trigTime = dd[NameStringRecord.RecTrigHoldoffMxa] as IDoubleParameter;
            trigTime.DefaultValue = IdenHelper.DefaultTrigHoldOff;
            trigTime.Value = trigTime.DefaultValue;

            trigType = dd[NameStringMeas.TriggerType] as IEnumParameter;
            trigType.DefaultValue = IdenHelper.GetTriggerType(DataDictionary);
            trigType.Value = trigType.DefaultValue;

            trigEnable = dd[NameStringNewMeas.TriggerVidDelayEnable] as IBooleanParameter;
            trigEnable.DefaultValue = true;
            trigEnable.Value = trigEnable.DefaultValue;

            trigTime = dd[NameStringNewMeas.TriggerVidDelay] as IDoubleParameter;
            trigTime.DefaultValue = IdenHelper.DefaultTrigDelayForPower;
            trigTime.Value = trigTime.DefaultValue;

            trigEnable = dd[NameStringNewMeas.TriggerVidHoldoffEnable] as IBooleanParameter;
            trigEnable.DefaultValue = true;
            trigEnable.Value = trigEnable.DefaultValue;

            trigType = dd[NameStringNewMeas.TriggerVidHoldoffType] as IEnumParameter;
            trigType.DefaultValue = TriggerHoldoffType.TimeDelay;
            trigType.Value = trigType.DefaultValue;

            trigTime = dd[NameStringNewMeas.TriggerVidHoldoff] as IDoubleParameter;
            trigTime.DefaultValue = IdenHelper.DefaultTrigHoldOff;
            trigTime.Value = trigTime.DefaultValue;
        }

        private void InitializeWindow()
        {
            // The Flattop window becomes both default and current value. InitializeMeas sets this
            // first.
            IEnumParameter param = DataDictionary[NameStringNewMeas.FftWindowType] as IEnumParameter;
            param.DefaultValue = DefaultWindowType;
            param.Value = param.DefaultValue;
        }


        public override void MeasurementBeforeInitialize()
        {
            // All IDEN default setup runs here before the measurement initializes, and this
            // override makes no base call.
            InitializeMeas();
        }

        public override void Start()
        {
            // Under the same lock as InitializeMeas, the trigger defaults are reapplied on every
            // Start, not just the first. Trigger settings changed between runs therefore return to
            // these values, and base.Start runs after the lock is released.
            lock (_ctrlSync)
            {
                if (_firstStart)
                {
                    _firstStart = false;
                }
                InitializeTrigger();
            }
            base.Start();
        }

        /// <summary>
        /// Starts true and is cleared by the first Start call.
        /// </summary>
        bool _firstStart = true;

        /// <summary>
        /// These slot-format predicates read the current dictionary through IdenHelper.
        /// </summary>
        private bool IsInboundRandom
        {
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

        private double DefaultMainTime
        {
            get { return 0.016; } // Zoom time length
        }

        private double DefaultResBW
        {
            get { return 138.44; } // Zoom RBW
        }

        private FftWindowType DefaultWindowType
        {
            get { return FftWindowType.Flattop; }
        }
    }

    public class IdenVectorCenterFrequencyDepInfo : DataObjDepInfo
    {
        /// <summary>
        /// The target parameter's key is passed to the base together with the keys it depends on.
        /// </summary>
        public IdenVectorCenterFrequencyDepInfo(IdenVectorMeasurement meas, IParameter targetVal,
            string[] dependsOn): base(targetVal, meas.DataDictionary, dependsOn, targetVal.Key)
        {
            _name = "IdenVectorCenterFrequencyDepInfo";

            _meas = meas;
        }


        public override void Adjust()
        {
            // Center frequency is rewritten only when the resolver has an instigator for this
            // pass. With none, the current center frequency is kept.
            if (_dependencyResolver.Instigator != null)
            {
                _externalObj.Value = IdenHelper.GetCenterFrequency(_data);
            }
        }

        IdenVectorMeasurement _meas;
    }

    public class IdenVectorSpanDepInfo : DataObjDepInfo
    {
        public IdenVectorSpanDepInfo(IdenVectorMeasurement meas, IParameter targetVal, string[] dependsOn) :
            base(targetVal, meas.DataDictionary, dependsOn, targetVal.Key)
        {
            _name = "IdenVectorSpanDepInfo";

            _meas = meas;
        }



        public override void Adjust()
        {
            // Unlike the center-frequency dep info, this rewrites span on every Adjust whatever
            // the instigator. Both default and value are set from IdenHelper.GetSpan, so a
            // manually set span is replaced whenever this runs.
            _externalObj.DefaultValue = IdenHelper.GetSpan(_data);
            _externalObj.Value = _externalObj.DefaultValue;
        }

        IdenVectorMeasurement _meas;
    }

    public class IdenVectorMeasViewContainer : VectorMeasViewContainer
    {
        private System.ComponentModel.Container components;

        public IdenVectorMeasViewContainer(IMeasurement theMeas, Agilent.SA.Application.Controls.IApplicationView parentView) :
            base(theMeas, parentView)
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only when disposing is true, and base disposal
            // follows in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }

        protected override Agilent.SA.Measurements.VSA.Display.VsaMeasBar CreateMeasurementBar()
        {
            // Supplies the IDEN measurement bar in place of the base vector bar, with all three
            // boolean arguments false.
            return new Agilent.SA.Measurements.VSA.Display.IdenMeasBar(EventConnectionManager, false, false, false);
        }
    }


}
