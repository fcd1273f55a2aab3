/*
 * Measurement bar for the iDEN monitor spectrum. The constructor looks up the slot-format and
 * carrier-configuration parameters and blanks two cells. When the owner calls
 * InitializeValueChangedEvents, the bar subscribes to each parameter it found and runs each
 * handler once. Both handlers queue the same refresh on the control's thread: it writes the radio
 * standard into CellE2 and a format label into CellF2, with a carrier width appended only for
 * WiDEN formats.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Agilent.SA.Utils;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Application.Controls;
using Agilent.SA.Application.Layout;
using Agilent.SA.Measurements.MonitorSpectrum;
using Common.DR;

using N = Keysight.SA.Data;

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    internal class IdenSpecMeasBar : CommonMeasBar
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private IdenMonitorSpectrum m_meas;
        private N.IEnumParameter m_slotFmt;
        private N.IEnumParameter m_carrConf;

        public IdenSpecMeasBar(IdenMonitorSpectrum meas)
            : base(meas, false, true, false, false)
        {
            // Events are not connected here; the owner must call InitializeValueChangedEvents
            // after construction.
            m_meas = meas;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            InitializeDataObjects();
            InitializeMeasBar();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not on the finalizer path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        /// <summary>
        /// Called from the constructor and again at the end of InitializeValueChangedEvents, so
        /// CellB3 and CellG2 end empty even if base event setup filled them.
        /// </summary>
        private void InitializeMeasBar()
        {
            CellB3 = "";
            CellG2 = "";
        }


        protected void InitializeDataObjects()
        {
            // A lookup exception is logged as an error and leaves the fields null. The null checks
            // in InitializeValueChangedEvents then skip that parameter; an "as" cast to the wrong
            // type also yields null.
            try
            {

                m_slotFmt = DataDictionary[NameStringSharedIden.SlotFormat] as N.IEnumParameter;
                m_carrConf = DataDictionary[NameStringSharedIden.CarrierConfig] as N.IEnumParameter;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.Publish("TdscdmaMeasBar.InitializeDataObject",
                    EventLogEntryType.Error, e.Message);
            }
        }


        public override void InitializeValueChangedEvents(EventConnectionManager eventConnectManager)
        {
            base.InitializeValueChangedEvents(eventConnectManager);

            if (m_slotFmt != null)
            {
                eventConnectManager.Add(m_slotFmt, new EventHandler(OnSlotFmt_ValueChanged));
                // The immediate call fills the cells from the current value instead of waiting for
                // the first change.
                OnSlotFmt_ValueChanged(m_slotFmt, EventArgs.Empty);
            }

            if (m_carrConf != null)
            {
                eventConnectManager.Add(m_carrConf, new EventHandler(OnCarrConf_ValueChanged));
                OnCarrConf_ValueChanged(m_carrConf, EventArgs.Empty);
            }
            InitializeMeasBar();
        }

        private void OnSlotFmt_ValueChanged(object sender, System.EventArgs e)
        {
            // The update is queued on the control's thread, so it runs later, not inside the
            // event. A full refresh is needed because the label depends on both parameters.
            ControlsHelper.SafeBeginInvoke(this, delegate()
            {
                AdjustSlotCarr();
            });
        }

        private void OnCarrConf_ValueChanged(object sender, System.EventArgs e)
        {
            ControlsHelper.SafeBeginInvoke(this, delegate()
            {
                AdjustSlotCarr();
            });
        }


        private void AdjustSlotCarr()
        {
            // Unlisted formats clear only CellF2; CellE2 keeps its previous text.
            switch ((IdenSlotFormat) m_slotFmt.Value)
            {
                case IdenSlotFormat.InRand:
                    // Every iDEN format uses the "iDEN" standard text, while InWiden and OutWiden
                    // use "WiDEN".
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "InRand";
                    break;
                case IdenSlotFormat.InRes:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "InRes";
                    break;
                case IdenSlotFormat.InResE61:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "InResE61";
                    break;
                case IdenSlotFormat.InResNew61:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "InResNew61";
                    break;
                case IdenSlotFormat.InResNew61_T:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "InResNew61T";
                    break;
                case IdenSlotFormat.InWiden:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "WiDEN";
                    this.CellF2 = "InWiDEN";
                    break;
                case IdenSlotFormat.Out:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "Out";
                    break;
                case IdenSlotFormat.OutNew61:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "iDEN";
                    this.CellF2 = "OutNew61";
                    break;
                case IdenSlotFormat.OutWiden:
                    this.CellE2 = NameStringMeasBar.RadioStandard + "WiDEN";
                    this.CellF2 = "OutWiDEN";
                    break;
                default:
                    this.CellF2 = "";
                    break;
            }

            // The carrier width is shown only for WiDEN formats; for iDEN formats the carrier
            // configuration is ignored. Example: OutWiden with W50kHz gives "OutWiDEN 50kHz".
            if ((IdenSlotFormat) this.m_slotFmt.Value == IdenSlotFormat.InWiden
                || (IdenSlotFormat) this.m_slotFmt.Value == IdenSlotFormat.OutWiden)
            {
                // An unlisted carrier value adds no suffix. Example: InWiden with W50kHzOuter
                // gives "InWiDEN 50kHz Out".
                switch ((WidenCarrierConfig) this.m_carrConf.Value)
                {
                    case WidenCarrierConfig.W25kHz:
                        this.CellF2 = this.CellF2 + " 25kHz";
                        break;
                    case WidenCarrierConfig.W50kHz:
                        this.CellF2 = this.CellF2 + " 50kHz";
                        break;
                    case WidenCarrierConfig.W50kHzOuter:
                        this.CellF2 = this.CellF2 + " 50kHz Out";
                        break;
                    case WidenCarrierConfig.W75kHz:
                        this.CellF2 = this.CellF2 + " 75kHz";
                        break;
                    case WidenCarrierConfig.W100kHz:
                        this.CellF2 = this.CellF2 + " 100kHz";
                        break;
                }
            }
        }

    }
}
