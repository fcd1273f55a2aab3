/*
 * Exercises the iDEN vector signal analysis mode through a TestMode fixture, and each test builds
 * a fresh one. The tests drive the mode through its application, its vector and monitor-spectrum
 * measurements, its SCPI parser, soft-key presses and views. They then assert on values read back
 * from the data dictionaries. The statically imported Value and Set take an application or
 * measurement and a parameter name, and Press and Panel act on the soft panel currently shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.IdenVsa;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses.Iden;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Misc;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.Vector;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.VSA.Display;
using Agilent.SA.Types;
using Agilent.SA.UI.VSA.SoftPanels;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;
using Xunit;
using static IdenVsaApplication.Tests.TestMode;

namespace IdenVsaApplication.Tests
{
    /// <summary>One test a job, through the mode as the host loads it.</summary>
    public class JobTests
    {
        /// <summary>
        /// The first assert builds a bare application outside the fixture: before any licence is
        /// applied it reports six traces. The rest checks the counts, the two measurement types and
        /// the defaults the mode sets: 806 MHz center with a fixed 25 kHz step, and both trigger
        /// levels equal to IdenHelper.DefaultTriggerLevel.
        /// </summary>
        [Fact]
        public void ModeStartSetsCountsMeasurementsAndFirstStartDefaults()
        {
            Assert.Equal(6, new Agilent.SA.IdenVsa.IdenVsaApplication().DataDictionary[NameStringTrace.NumTraces]);

            TestMode t = new TestMode();
            IDataDictionary d = t.App.DataDictionary;
            Assert.Equal("IDEN", t.App.Name);
            Assert.Equal(12, d[NameStringMarker.NumMarkers]);
            Assert.Equal(8, d[NameStringApp.NumDataRegisters]);
            Assert.Equal(8, ((DataRegistersStep)d[NameStringApp.StepDataRegisters]).Count);
            Assert.IsType<IdenVectorMeasurement>(t.Vect);
            Assert.IsType<IdenMonitorSpectrum>(t.Mon);
            Assert.Equal(806e6, Value(t.Vect, NameStringMeas.InputCenter));
            Assert.Equal(25e3, Value(t.Vect, NameStringMeas.InputCenterStep));
            Assert.Equal(false, Value(t.Vect, NameStringMeas.InputCenterStepAuto));
            Assert.Equal(IdenHelper.DefaultTriggerLevel(d), Value(t.Vect, NameStringRecord.RecTrigMagLevel));
            Assert.Equal(IdenHelper.DefaultTriggerLevel(d), Value(t.Vect, NameStringMeas.TriggerMagLevel));

            // These values are changed before Start. The 900 MHz center survives Start. The
            // external-gain choice goes back to Preamp, with only the preamp dB parameter left
            // enabled.
            Set(t.Vect, NameStringMeas.InputCenter, 900e6);
            Set(t.App, "ExtGainEnum", ExtGain.Bts);
            ((IParameter)d["ExtGainPreampDb"]).Enabled = false;
            ((IParameter)d["ExtGainMsDb"]).Enabled = true;
            t.App.Start();
            Assert.Equal(900e6, Value(t.Vect, NameStringMeas.InputCenter));
            Assert.Equal(ExtGain.Preamp, Value(t.App, "ExtGainEnum"));
            Assert.True(((IParameter)d["ExtGainPreampDb"]).Enabled);
            Assert.False(((IParameter)d["ExtGainMsDb"]).Enabled);
        }

        /// <summary>
        /// The fixture's licence is refused. So the vector measurement starts disabled, neither
        /// VECT nor MON can be selected, playback is off, the level is Basic and the trace count is
        /// the empty licence's.
        /// </summary>
        [Fact]
        public void RefusedLicenceDisablesListedMeasurementsAndStateChangedReapplies()
        {
            TestMode t = new TestMode();
            Assert.False(t.Vect.Enabled);
            Assert.False(t.App.SelectMeasurement("VECT"));
            Assert.False(t.App.SelectMeasurement("MON"));
            Assert.Equal(false, Value(t.App, NameStringApp.PlaybackEnabled));
            Assert.Equal(AppLicenseLevel.Basic, Value(t.App, NameStringApp.LicenseLevel));
            Assert.Equal(IdenVsaLicenses.Empty().NumTraces, t.App.DataDictionary[NameStringTrace.NumTraces]);

            // Vect is re-enabled and the trace count is set to 3 by hand. Then the licence info's
            // non-public StateChanged delegate is read by reflection and invoked, because outside
            // code cannot raise an event directly. The call throws if nothing subscribed, so the
            // mode must have hooked the event.
            t.Vect.Enabled = true;
            t.App.DataDictionary[NameStringTrace.NumTraces] = 3;
            ILogicalLicenseInfo info = LicenseHandlerHelper.GetLicenseHandler().GetLicenseInfo("IDEN");
            EventHandler stateChanged = (EventHandler)info.GetType().GetField("StateChanged",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(info);
            stateChanged(info, new LogicalLicenseChangedEventArgs(info));
            // Reapplying the licence disables Vect again but leaves the hand-set trace count of 3
            // alone.
            Assert.False(t.Vect.Enabled);
            Assert.Equal(3, t.App.DataDictionary[NameStringTrace.NumTraces]);
        }

        /// <summary>
        /// Non-default slot format, resolution bandwidth and enabled flag are set first, so the
        /// *RST below has something to undo.
        /// </summary>
        [Fact]
        public void ResetPresetsMeasurementsAndReappliesLicence()
        {
            TestMode t = new TestMode();
            Set(t.Vect, NameStringSharedIden.SlotFormat, IdenSlotFormat.Out);
            Set(t.Vect, NameStringMeas.ResBW, 1000.0);
            t.Vect.Enabled = true;

            t.Mode.Scpi.Execute("*RST");

            // After reset: InRes, 138.44 Hz RBW and 806 MHz in both measurements, and the licence
            // check has disabled Vect again.
            Assert.Equal(IdenSlotFormat.InRes, Value(t.Vect, NameStringSharedIden.SlotFormat));
            Assert.Equal(138.44, Value(t.Vect, NameStringMeas.ResBW));
            Assert.Equal(806e6, Value(t.Vect, NameStringMeas.InputCenter));
            Assert.Equal(806e6, Value(t.Mon, "Center Frequency"));
            Assert.False(t.Vect.Enabled);
        }

        /// <summary>
        /// A center written through Vect reads back from Mon. Assert.Same on the four iDEN setup
        /// entries checks that both dictionaries hold the same objects, so a change through one
        /// measurement is seen by the other.
        /// </summary>
        [Fact]
        public void InputCenterAndIdenSetupAreSharedAcrossMeasurements()
        {
            TestMode t = new TestMode();
            Set(t.Vect, NameStringMeas.InputCenter, 812e6);
            Assert.Equal(812e6, Value(t.Mon, NameStringMeas.InputCenter));
            foreach (string key in new[] { NameStringSharedIden.SlotFormat, NameStringSharedIden.CarrierConfig,
                NameStringSharedIden.ModType, NameStringSharedIden.ColorCode })
                Assert.Same(t.Vect.DataDictionary[key], t.Mon.DataDictionary[key]);
        }

        /// <summary>
        /// Unlicensed INIT, INIT:PAUS and INIT:RES each throw with "not licensed" and leave Vect
        /// idle. An unknown header gives "Undefined header".
        /// </summary>
        [Fact]
        public void ScpiRunsItsCommandsAndReportsErrors()
        {
            TestMode t = new TestMode();
            foreach (string command in new[] { "INIT", "INIT:PAUS", "INIT:RES" })
                Assert.Contains("not licensed", Assert.Throws<ScpiException>(() => t.Mode.Scpi.Execute(command)).Message);
            Assert.Equal(MeasState.Idle, t.Vect.State);
            Assert.Contains("Undefined header", Assert.Throws<ScpiException>(() => t.Mode.Scpi.Execute("FOO")).Message);
            // The preselector-center command is refused, even though the application dictionary
            // holds a Preselector Center entry.
            Assert.Throws<ScpiException>(() => t.Mode.Scpi.Execute(ScpiStrings.SensPowRfPcen));
            Assert.NotNull(t.App.DataDictionary["Preselector Center"]);
        }

        /// <summary>
        /// The vector container is active from the start, carries exactly one IdenMeasBar and is
        /// the measurement's Display.
        /// </summary>
        [Fact]
        public void DisplayShowsViewsRegistersPanelsAndDisconnects()
        {
            TestMode t = new TestMode();
            IdenVectorMeasViewContainer vector = Assert.IsType<IdenVectorMeasViewContainer>(t.Mode.View.ActiveMeasurementView);
            Assert.Single(vector.Controls.OfType<IdenMeasBar>());
            Assert.Same(vector, t.Vect.Display);

            // Both panels are registered under the application name "IDEN", and the recall panel
            // hides its trace-update button.
            ISaveRecallService service = InstrumentServiceProvider.GetService<ISaveRecallService>();
            Assert.IsType<ExportDataPanel>(service.GetPanel(SaveRecallPanelType.Save, "IDEN"));
            RecallPanel recall = Assert.IsType<ImportDataPanel>(service.GetPanel(SaveRecallPanelType.Recall, "IDEN"));
            Assert.False(recall.TraceUpdateButton.Visible);

            t.Mode.ModeSetup();
            Assert.IsType<ModeSetupPanel>(t.Panel);

            // MakeCurrent switches the docked view through ApplicationView's
            // CurrentMeasurementChanged handler.
            t.App.MakeCurrent(t.Mon);
            Assert.IsType<IdenMonitoSpecViewContainer>(t.Mode.View.ActiveMeasurementView);

            // Disposing the view must clear the measurement's Display link.
            t.Mode.View.Dispose();
            Assert.Null(t.Vect.Display);
        }

        [Fact]
        public void ModeSetupPanelTogglesMirrorAndOpensMenus()
        {
            // One press on the mirror key moves Mirror Spectrum to Invert.
            TestMode t = new TestMode();
            t.Mode.ModeSetup();
            t.Press(NameStringMeas.MirrorSpectrum);
            Assert.Equal(SpectrumOrderType.Invert, Value(t.Vect, NameStringMeas.MirrorSpectrum));
            t.Press("FixedEq");
            Assert.IsType<FixedEqPanel>(t.Panel);
            // Back returns from the FixedEq menu to the mode setup panel, which is where the IDEN
            // key lives.
            t.Mode.View.SoftPanels.Back();
            t.Press("IDEN");
            Assert.IsType<IDENSetupPanel>(t.Panel);
        }

        [Fact]
        public void FixedEqPanelWritesModeAndRegister()
        {
            // The equalizer mode is chosen through a submenu. The register key opens a one-of-N
            // register menu of six keys, D1 to D6, all enabled, and pressing D3 stores
            // RegisterNum.D3.
            TestMode t = new TestMode();
            t.Mode.ModeSetup();
            t.Press("FixedEq");
            t.Press(NameStringNewMeas.FixedEQMode);
            t.Press("Normal");
            Assert.Equal(FixedEQMode.Normal, Value(t.Vect, NameStringNewMeas.FixedEQMode));

            t.Press(NameStringMeas.EqualizeReg);
            Assert.IsType<RegisterNameOneOfNMenuPanelInfo>(t.Panel);
            Assert.Equal(new[] { "D1", "D2", "D3", "D4", "D5", "D6" }, t.Panel.Keys.Select(k => k.Label));
            Assert.All(t.Panel.Keys, k => Assert.True(k.Enabled));
            t.Press("D3");
            Assert.Equal(RegisterNum.D3, Value(t.Vect, NameStringMeas.EqualizeReg));
        }

        [Fact]
        public void IdenSetupPanelSetsModulationSlotFormatAndColorCode()
        {
            // The modulation menu offers exactly three keys, and 64QAM maps to IdenFormat.QAM64.
            TestMode t = new TestMode();
            t.Mode.ModeSetup();
            t.Press("IDEN");
            t.Press("Modulation");
            Assert.Equal(new[] { "QPSK", "16QAM", "64QAM" }, t.Panel.Keys.Select(k => k.Label));
            t.Press("64QAM");
            Assert.Equal(IdenFormat.QAM64, Value(t.Vect, NameStringSharedIden.ModType));

            t.Press("Color Code");
            // The color code goes in as the text "5" and is stored as the double 5.0.
            t.Mode.View.SoftPanels.EnterNumber("5");
            Assert.Equal(5.0, Value(t.Vect, NameStringSharedIden.ColorCode));

            // Each press of Slot Format steps to the next format. Starting from InRes, eight
            // presses visit seven other formats and land back on InRes, so the list records the
            // cycle order.
            List<object> formats = new List<object>();
            for (int i = 0; i < 8; i++)
            {
                t.Press("Slot Format");
                formats.Add(Value(t.Vect, NameStringSharedIden.SlotFormat));
            }
            Assert.Equal(new object[] { IdenSlotFormat.InRand, IdenSlotFormat.InResNew61, IdenSlotFormat.InResNew61_T,
                IdenSlotFormat.InResE61, IdenSlotFormat.InWiden, IdenSlotFormat.Out, IdenSlotFormat.OutNew61,
                IdenSlotFormat.InRes }, formats);

            // With the format set to InWiden, the Carrier Config menu offers five keys, and "100
            // kHz" maps to W100kHz.
            Set(t.Vect, NameStringSharedIden.SlotFormat, IdenSlotFormat.InWiden);
            t.Mode.View.SoftPanels.Back();
            t.Press("IDEN");
            t.Press("Carrier Config");
            Assert.Equal(5, t.Panel.Keys.Count);
            t.Press("100 kHz");
            Assert.Equal(WidenCarrierConfig.W100kHz, Value(t.Vect, NameStringSharedIden.CarrierConfig));
        }

        [Fact]
        public void VectorDefaultsFollowSlotFormatAndStartRederivesTriggers()
        {
            // Vector defaults: 25 kHz span, 16 ms main time length and a flattop window. Magnitude
            // triggering uses pulse-width holdoff for recording and time-delay holdoff for video.
            TestMode t = new TestMode();
            Assert.Equal(25e3, Value(t.Vect, NameStringMeas.InputSpan));
            Assert.Equal(0.016, Value(t.Vect, NameStringMeas.TimeMainLength));
            Assert.Equal(FftWindowType.Flattop, Value(t.Vect, NameStringNewMeas.FftWindowType));
            Assert.Equal(TriggerType.Magnitude, Value(t.Vect, NameStringRecord.RecTrigType));
            Assert.Equal(TriggerHoldoffType.PulseWidth, Value(t.Vect, NameStringRecord.RecTrigHoldoffType));
            Assert.Equal(TriggerHoldoffType.TimeDelay, Value(t.Vect, NameStringNewMeas.TriggerVidHoldoffType));
            Assert.Equal(IdenHelper.DefaultTrigDelayForPower, Value(t.Vect, NameStringNewMeas.TriggerVidDelay));

            // WiDEN inbound at 100 kHz moves the center to 806.0375 MHz and the span to 100 kHz.
            // Outbound moves the center to 851 MHz.
            Set(t.Vect, NameStringSharedIden.SlotFormat, IdenSlotFormat.InWiden);
            Set(t.Vect, NameStringSharedIden.CarrierConfig, WidenCarrierConfig.W100kHz);
            Assert.Equal(806.0375e6, Value(t.Vect, NameStringMeas.InputCenter));
            Assert.Equal(100e3, Value(t.Vect, NameStringMeas.InputSpan));

            Set(t.Vect, NameStringSharedIden.SlotFormat, IdenSlotFormat.Out);
            Assert.Equal(851e6, Value(t.Vect, NameStringMeas.InputCenter));
            // The trigger type stays Magnitude until Start, which switches both the measurement
            // and the record trigger to FreeRun for the outbound format.
            Assert.Equal(TriggerType.Magnitude, Value(t.Vect, NameStringMeas.TriggerType));
            t.Vect.Start();
            Assert.Equal(TriggerType.FreeRun, Value(t.Vect, NameStringMeas.TriggerType));
            Assert.Equal(TriggerType.FreeRun, Value(t.Vect, NameStringRecord.RecTrigType));
        }

        [Fact]
        public void MonitorSpectrumFollowsSlotFormatAndKeepsCentersEqual()
        {
            // Monitor defaults: gate on, 1 ms delay and 13 ms length, RF burst source, 25 ms gated
            // sweep, and a fixed 25 kHz center step equal to the span.
            TestMode t = new TestMode();
            MeasurementBase mon = t.Mon;
            Assert.Equal(true, Value(mon, "GateState"));
            Assert.Equal(1e-3, Value(mon, "GateDelay"));
            Assert.Equal(13e-3, Value(mon, "GateLength"));
            Assert.Equal(806e6, Value(mon, "Center Frequency"));
            Assert.Equal(25e3, Value(mon, "Span"));
            Assert.Equal(25e3, Value(mon, "CenterFreqStep"));
            Assert.Equal(false, Value(mon, "CenterFreqStepAuto"));
            Assert.Equal(false, Value(mon, "GateView"));
            Assert.Equal(TriggerSource.RFBurst, Value(mon, "GateSource"));
            Assert.Equal(0.025, Value(mon, "GateSweepTime"));
            Assert.Equal(GateDelayCompensation.None, Value(mon, "GateDelayCompensation"));
            // The supported trigger sources keep RF burst but leave out periodic, external 1 and
            // alternate.
            List<TriggerSource> sources = (List<TriggerSource>)mon.DataDictionary[TriggerUtils.SupportedSources];
            Assert.DoesNotContain(TriggerSource.Periodic, sources);
            Assert.DoesNotContain(TriggerSource.External1, sources);
            Assert.DoesNotContain(TriggerSource.Alternate, sources);
            Assert.Contains(TriggerSource.RFBurst, sources);

            // Outbound WiDEN at 50 kHz turns the gate off, sets a 50 kHz span and centers at
            // 851.0125 MHz.
            Set(mon, NameStringSharedIden.SlotFormat, IdenSlotFormat.OutWiden);
            Set(mon, NameStringSharedIden.CarrierConfig, WidenCarrierConfig.W50kHz);
            Assert.Equal(false, Value(mon, "GateState"));
            Assert.Equal(50e3, Value(mon, "Span"));
            Assert.Equal(851.0125e6, Value(mon, "Center Frequency"));

            // The monitor's Center Frequency and the vector's input center stay equal: 852 MHz
            // written to one reads back from the other.
            Set(mon, "Center Frequency", 852e6);
            Assert.Equal(852e6, Value(t.Vect, NameStringMeas.InputCenter));

            // The monitor is paused, yet after the preamp gain change it reports Running again.
            mon.Start();
            mon.Pause();
            Set(t.App, "ExtGainPreampDb", 10.0);
            Assert.Equal(MeasState.Running, mon.State);
        }

        [Fact]
        public void MonitorMeasBarShowsStandardAndSlotFormat()
        {
            // The iDEN monitor bar fills only cell E2 (radio standard) and cell F2 (slot format).
            // B3 and G2 stay empty, so no center or span text is shown.
            TestMode t = new TestMode();
            IdenMonitoSpecViewContainer view = (IdenMonitoSpecViewContainer)t.Mode.View.GetView(t.Mon);
            IdenSpecMeasBar bar = view.Controls.OfType<IdenSpecMeasBar>().Single();
            Assert.Equal("Radio Std: iDEN", bar.CellE2);
            Assert.Equal("InRes", bar.CellF2);
            Assert.Equal("", bar.CellB3);
            Assert.Equal("", bar.CellG2);

            // Switching to InWiden at 100 kHz renames the standard WiDEN and appends the carrier
            // width to the format cell.
            Set(t.Mon, NameStringSharedIden.SlotFormat, IdenSlotFormat.InWiden);
            Set(t.Mon, NameStringSharedIden.CarrierConfig, WidenCarrierConfig.W100kHz);
            Assert.Equal("Radio Std: WiDEN", bar.CellE2);
            Assert.Equal("InWiDEN 100kHz", bar.CellF2);
        }
    }
}
