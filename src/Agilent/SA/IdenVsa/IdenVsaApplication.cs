/*
 * Defines the iDEN VSA application. It seeds the data dictionary with marker, trace and
 * data-register counts, creates extra parameters and a preselector-centering action, and
 * configures parameter sharing across its measurements. The license decides which measurements are
 * enabled: it is re-applied after each completed preset and whenever the license state changes.
 * Each start forces the external-gain settings to the preamp case. The first start also seeds iDEN
 * defaults for center frequency, frequency step and trigger levels before the base start runs.
 * Preset guards against re-entry and against running while the current measurement is itself
 * presetting.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenses.Iden;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Vector;
using Agilent.SA.Measurements.Iden;
using Agilent.SA.Measurements.IdenPower;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.MotoTalk;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Trigger;
using Agilent.SA.Types;
using Agilent.SA.Utils;

using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Agilent.SA.IdenVsa
{
    public class IdenVsaApplication : VsaApplicationBase
	{
        /// <summary>
        /// Fixed counts written into the data dictionary at construction. The trace count is
        /// replaced by the license's trace count on the first licensing pass.
        /// </summary>
        private const int NUM_MARKERS = 12;
        private const int NUM_TRACES = 6;          
        private const int NUM_DATAREGISTERS = 8;       

        IMessageService _msgService;

        /// <summary>
        /// False until SetMeasurementLicense first runs; after that the trace count is no longer
        /// taken from the license.
        /// </summary>
        bool _hasBeenLicensed = false;

        /// <summary>
        /// True only while Preset is running, so a nested Preset call returns at once.
        /// </summary>
        private bool _isPresetting = false;

        public IdenVsaApplication()
		{
            this.ApplicationName = "IDEN";
            this.HelpContext = 29985;     //Use IDEN helpContext for search helps only

            // The license subscription comes last, and it is skipped when no license info can be
            // obtained.
            this.InitVsaApplicationCommon(DataDictionary);
            this.InitializeDataObjects();
            this.InitializeParameterSharing();

            // GetLicenseInfo returns null instead of throwing, so a missing license handler only
            // means no change notifications.
            ILogicalLicenseInfo licenseInfo = GetLicenseInfo;
            if (licenseInfo != null)
                licenseInfo.StateChanged += IdenVsaLicense_StateChanged;
        }

        void InitVsaApplicationCommon(IDataDictionary dict)
        {
            dict[NameStringMarker.NumMarkers] = NUM_MARKERS;
            dict[NameStringTrace.NumTraces] = NUM_TRACES;
            dict[NameStringApp.NumDataRegisters] = NUM_DATAREGISTERS;


            // The step object is sized by the same register count written just above.
            dict[NameStringApp.StepDataRegisters] = new DataRegistersStep(NUM_DATAREGISTERS);
        }

        protected ITimeParameter m_periodicTimerOffsetMUISave;
        IEnumParameter<ExtGain> m_extGainValueSelect;
        CommonPreselectorCenter m_commonPreselCenter;
        ImmediateAction m_preselectorCenter;

        void InitializeDataObjects()
        {
            #region PeriodicTimerOffsetMUISave

            // Offset time parameter limited to -10 through 10 seconds, default 0, with NaN
            // rejected and reentrant calls disallowed.
            m_periodicTimerOffsetMUISave = new TimeParameter();
            m_periodicTimerOffsetMUISave.Accuracy = new FixedAccuracy(7);
            m_periodicTimerOffsetMUISave.AllowReentrantCalls = false;
            m_periodicTimerOffsetMUISave.CustomerVisible = true;
            m_periodicTimerOffsetMUISave.DefaultValue = 0;
            m_periodicTimerOffsetMUISave.DisabledErrorMessage = "";
            m_periodicTimerOffsetMUISave.DisplayName = "Offset";
            m_periodicTimerOffsetMUISave.DynamicMax = null;
            m_periodicTimerOffsetMUISave.DynamicMin = null;
            m_periodicTimerOffsetMUISave.EntryQuantizer = null;
            m_periodicTimerOffsetMUISave.FormatString = "{0:A7}s";
            m_periodicTimerOffsetMUISave.MinValue = -10;
            m_periodicTimerOffsetMUISave.MaxValue = 10;
            m_periodicTimerOffsetMUISave.Key = "Periodic Timer Offset MUI Save";
            m_periodicTimerOffsetMUISave.NanAllowed = false;
            m_periodicTimerOffsetMUISave.Value = m_periodicTimerOffsetMUISave.DefaultValue;

            #endregion PeriodicTimerOffsetMUISave

            #region ExtGainValueSelect

            // External-gain selector defaulting to Preamp, the same value DoStart writes to
            // ExtGainEnum.
            m_extGainValueSelect = new EnumParameter<ExtGain>(false, null);
            m_extGainValueSelect.Key = "ExternalGainValueSelection";
            m_extGainValueSelect.DefaultValue = ExtGain.Preamp;
            m_extGainValueSelect.Value = m_extGainValueSelect.DefaultValue;
            m_extGainValueSelect.SaveRecallType = 22;

            #endregion ExtGainValueSelect

            #region
            m_preselectorCenter = new ImmediateAction();
            m_preselectorCenter.EnabledChanged += PreselectorCenter_EnabledChanged;

            // Registered under the "Preselector Center" key so other code can find the action by
            // name.
            this.DataDictionary.Add("Preselector Center", m_preselectorCenter);

            // The SCPI command is bound only when preselector SCPI support is reported; otherwise
            // the action exists without a command.
            if (IoUtils.PreselScpiAvailable)
                _scpiExtender.SetImmediateActionCommand(m_preselectorCenter, ScpiStrings.SensPowRfPcen);
            #endregion
        }

        private void PreselectorCenter_EnabledChanged(object sender, System.EventArgs e)
        {
        }

        private void EnableMeasurement(IMeasurement meas, bool enable, ArrayList listEnable, ArrayList listDisable)
        {
            // A null measurement is ignored, so it lands in neither list.
            if (meas == null)
                return;

            if (enable)
                listEnable.Add(meas);
            else
                listDisable.Add(meas);
        }

        #region licensing

        private ILogicalLicenseInfo GetLicenseInfo
        {
            get
            {
                // Any exception from getting the handler or the license is swallowed and reported
                // as null.
                try
                {
                    ILogicalLicenseHandler handler = LicenseHandlerHelper.GetLicenseHandler();
                    return handler.GetLicenseInfo("IDEN");
                }
                catch
                {
                    return null;
                }
            }
        }

        private void SetMeasurementLicense()
        {
            SetMeasurementLicense(GetLicenseInfo);
        }

        private void SetMeasurementLicense(ILogicalLicenseInfo info)
        {
            // Starts from the empty license value. Every rule below is then evaluated against that
            // value when the license is missing, inactive, or not an IdenVsaLicenses property.
            IdenVsaLicenses enable = IdenVsaLicenses.Empty();
            ILogicalLicenseProperty<IdenVsaLicenses> licenseProp = info?.Property as ILogicalLicenseProperty<IdenVsaLicenses>;
            if ((info != null) && info.State && (licenseProp != null))
                enable = licenseProp.Value;

            IMeasurement meas;
            ArrayList enableList = new ArrayList();
            ArrayList disableList = new ArrayList();

            // Vector needs a license level other than None plus hardware. The power, iDEN demod
            // and MotoTalk demod measurements also need the iDEN flag. Example: a hardware license
            // with a non-None level but IsIden false enables only Vector and disables the other
            // three.
            meas = this.GetMeasurement(VectorMeasurement.MeasName);
            if (meas != null)
                EnableMeasurement(meas, (enable.Level != IdenVsaLicenseLevel.None) && enable.IsHardware, enableList, disableList);

            meas = this.GetMeasurement(IdenPowerMeasurement.MeasName);
            if (meas != null)
                EnableMeasurement(meas, (enable.Level != IdenVsaLicenseLevel.None) && enable.IsIden && enable.IsHardware, enableList, disableList);

            meas = this.GetMeasurement(DemodIdenMeasurement.MeasName);
            if (meas != null)
                EnableMeasurement(meas, (enable.Level != IdenVsaLicenseLevel.None) && enable.IsIden && enable.IsHardware, enableList, disableList);

            meas = this.GetMeasurement(DemodMotoTalkMeasurement.MeasName);
            if (meas != null)
                EnableMeasurement(meas, (enable.Level != IdenVsaLicenseLevel.None) && enable.IsIden && enable.IsHardware, enableList, disableList);

            // All enables are applied as one batch, then all disables as another.
            this.EnableMeasurements(enableList);
            this.DisableMeasurements(disableList);

            // The license trace count replaces NUM_TRACES only on the first pass, so later license
            // changes or presets leave the trace count alone.
            if (!_hasBeenLicensed)
            {
                DataDictionary[NameStringTrace.NumTraces] = enable.NumTraces;
            }

            ((IBooleanParameter)DataDictionary[NameStringApp.PlaybackEnabled]).Value = enable.IsPlayback;
            ((IEnumParameter)DataDictionary[NameStringApp.LicenseLevel]).Value = (AppLicenseLevel)System.Math.Max((int)enable.Level - 1, 0);
 
            // Set after the playback flag and the app license level are written. The level is the
            // license level minus one, floored at 0: an integer level of 3 maps to 2, and levels 0
            // and 1 both map to 0.
            _hasBeenLicensed = true;
        }
        #endregion licensing


        /// <summary>
        /// Runs the base preset and then re-applies licensing. The finally block clears the guard
        /// even if either step throws.
        /// </summary>
        public override void Preset(bool ieee)
        {
            // if re-entrant call is possible, don't handle it here.
            if (_isPresetting)
                return;

            // While the current VSA measurement is still presetting, the call returns without
            // presetting or licensing.
            VsaMeasurementBase meas = this.CurrentMeasurement as VsaMeasurementBase;

            // licensing must be done after measurement preset is finished.
            if ((meas != null) && meas.IsMeasPresetting)
                return;

            try
            {
                _isPresetting = true;
                // Licensing runs after the base preset, so measurement enable states and license
                // parameters come from the license once Preset returns.
                base.Preset(ieee);
                SetMeasurementLicense();
            }
            finally
            {
                _isPresetting = false;
            }
        }

        #region Parameter sharing

        private void RemoveSharing(System.Collections.Specialized.NameValueCollection colShare, string keyName)
        {
            if (colShare[keyName] != null)
                colShare.Remove(keyName);
        }

        private void InitializeParameterSharing()
        {
            // Each key in the VSA sharing collection becomes a sharing entry built from the
            // collection's value for that key.
            NameValueCollection coll = VsaMeasurementBase.SharingCollection(base.DataDictionary);

            foreach (string key in coll.Keys)
            {
                _sharingTable.Add(key, new SharingInfo(coll[key], null, true, true, null));
            }

            // Backplane trigger entries are added before StateSharing.Configure, which receives
            // the completed table.
            BackplaneTriggerParamSharing.AddSharingInfo(_sharingTable);

            StateSharing.Configure(this, _sharingTable);
        }

        #endregion Parameter sharing

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler attached in InitializeDataObjects.
                if (m_preselectorCenter != null)
                    m_preselectorCenter.EnabledChanged -= PreselectorCenter_EnabledChanged;
            }

            base.Dispose(disposing);
        }

        private void IdenVsaLicense_StateChanged(object sender, EventArgs e)
        {
            // Other event-args types are ignored. The license info carried by the event is applied
            // directly instead of querying the handler again.
            LogicalLicenseChangedEventArgs info = e as LogicalLicenseChangedEventArgs;
            if (info != null)
                SetMeasurementLicense(info.Info);
        }

        [STAThread]
        static void Main()
        {
            // Running the assembly directly only shows this message; the application is started
            // from the host program.
            MessageBox.Show("iDEN VSA Application must be launched from xSA.exe");            
        }

        private VsaMeasurementBase VsaMeas
        {
            get { return this.CurrentMeasurement as VsaMeasurementBase; }
        }

        protected override void AddScpi(ScpiTree theTree)
        {
            base.AddScpi(theTree);

            // The commands from AddInitPauResCommands are registered on the same tree after the
            // base commands.
            base.AddInitPauResCommands(theTree);
        }

        /// <summary>
        /// Per-instance flag, cleared on the first DoStart so the iDEN defaults are seeded once.
        /// </summary>
        private bool isFirstStart = true;

        protected override void DoStart()
        {
            // On every start the preamp gain parameter is enabled and the MS, BTS and loss gain
            // parameters are disabled. Any that are absent from the dictionary are skipped.
            IRelativeAmplitudeParameter extGainPreampDb = DataDictionary["ExtGainPreampDb"] as IRelativeAmplitudeParameter;
            if (extGainPreampDb != null)
            {
                extGainPreampDb.Enabled = true;
            }

            IRelativeAmplitudeParameter extGainMsDb = DataDictionary["ExtGainMsDb"] as IRelativeAmplitudeParameter;
            if (extGainMsDb != null)
            {
                extGainMsDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainBtsDb = DataDictionary["ExtGainBtsDb"] as IRelativeAmplitudeParameter;
            if (extGainBtsDb != null)
            {
                extGainBtsDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainMsLossDb = DataDictionary["ExtGainMsLossDb"] as IRelativeAmplitudeParameter;
            if (extGainMsLossDb != null)
            {
                extGainMsLossDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainBtsLossDb = DataDictionary["ExtGainBtsLossDb"] as IRelativeAmplitudeParameter;
            if (extGainBtsLossDb != null)
            {
                extGainBtsLossDb.Enabled = false;
            }

            // The selector is forced to Preamp, matching the one gain parameter left enabled
            // above.
            IEnumParameter<ExtGain> extGainEnum = DataDictionary["ExtGainEnum"] as IEnumParameter<ExtGain>;
            if (extGainEnum != null)
            {
                extGainEnum.Value = ExtGain.Preamp;
            }

            if(isFirstStart)
            {
                isFirstStart = false;

                // Default input center frequency to 806 MHz
                IFrequencyParameter centerFreq = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.InputCenter);
                // DefaultValue is set before Value, so a later return to defaults restores these
                // values.
                centerFreq.DefaultValue = 806e6;
                centerFreq.Value = centerFreq.DefaultValue;

                // Set step to 25 kHz
                IBooleanParameter stepFrequencyAuto = DataDictionary.SafeGet<IBooleanParameter>(NameStringMeas.InputCenterStepAuto);
                // Auto step defaults to off so the explicit step value below is the one in use.
                stepFrequencyAuto.DefaultValue = false;
                stepFrequencyAuto.Value = stepFrequencyAuto.DefaultValue;

                IFrequencyParameter stepFrequency = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.InputCenterStep);
                stepFrequency.DefaultValue = IdenHelper.CenterFreqStep;
                stepFrequency.Value = stepFrequency.DefaultValue;

                // The record trigger and the measurement trigger both get the level IdenHelper
                // computes from the dictionary.
                IDoubleParameter trigMagLevel = DataDictionary[NameStringRecord.RecTrigMagLevel] as IDoubleParameter;
                trigMagLevel.DefaultValue = IdenHelper.DefaultTriggerLevel(DataDictionary);
                trigMagLevel.Value = trigMagLevel.DefaultValue;

                trigMagLevel = DataDictionary[NameStringMeas.TriggerMagLevel] as IDoubleParameter;
                trigMagLevel.DefaultValue = IdenHelper.DefaultTriggerLevel(DataDictionary);
                trigMagLevel.Value = trigMagLevel.DefaultValue;
            }

            // The base start runs last, after all these parameter values are in place.
            base.DoStart();
        }
    }
}
