/*
 * xUnit theories and facts that pin down the rules of the iDEN mode. The first test checks
 * IdenHelper directly against a bare DataDictionary. All the others build a fresh TestMode, change
 * parameters, presets or soft keys through its static helpers, and then read back parameter
 * values, key states or measurement-bar cells. The cases cover the licence check, which disables
 * measurements and playback; a preset started inside a preset; the monitor's center frequency;
 * setup keys enabled per slot format; measurement-bar text; and the register menu.
 */
using System;
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Misc;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.VSA;
using Keysight.SA.Data;
using Xunit;
using static IdenVsaApplication.Tests.TestMode;

namespace IdenVsaApplication.Tests
{
    /// <summary>The rules and branches the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Each row gives the expected center and span for a format and carrier pair. The carrier
        /// changes the result only for WiDEN formats, so InWiden with W50kHzOuter gives 806.0375
        /// MHz and 100 kHz, while InRes with W100kHz still gives 806 MHz and 25 kHz. An empty
        /// family marks inbound WiDEN, which is neither reserved, random nor outbound.
        /// </summary>
        [Theory]
        [InlineData(IdenSlotFormat.InRes, WidenCarrierConfig.W100kHz, 806e6, 25e3, "reserved")]
        [InlineData(IdenSlotFormat.InResNew61_T, WidenCarrierConfig.W25kHz, 806e6, 25e3, "reserved")]
        [InlineData(IdenSlotFormat.InRand, WidenCarrierConfig.W25kHz, 806e6, 25e3, "random")]
        [InlineData(IdenSlotFormat.InWiden, WidenCarrierConfig.W75kHz, 806.025e6, 75e3, "")]
        [InlineData(IdenSlotFormat.InWiden, WidenCarrierConfig.W50kHzOuter, 806.0375e6, 100e3, "")]
        [InlineData(IdenSlotFormat.Out, WidenCarrierConfig.W50kHz, 851e6, 25e3, "outbound")]
        [InlineData(IdenSlotFormat.OutNew61, WidenCarrierConfig.W25kHz, 851e6, 25e3, "outbound")]
        [InlineData(IdenSlotFormat.OutWiden, WidenCarrierConfig.W50kHz, 851.0125e6, 50e3, "outbound")]
        [InlineData(IdenSlotFormat.OutWiden, WidenCarrierConfig.W25kHz, 851e6, 25e3, "outbound")]
        public void IdenHelperFollowsSlotFormatFamilyAndCarrierGroup(IdenSlotFormat format, WidenCarrierConfig carrier,
            double center, double span, string family)
        {
            // The dictionary holds only the slot format and carrier config, so these two entries
            // alone must decide every helper result.
            DataDictionary d = new DataDictionary();
            d.Add(NameStringSharedIden.SlotFormat, new EnumParameter<IdenSlotFormat> { Value = format });
            d.Add(NameStringSharedIden.CarrierConfig, new EnumParameter<WidenCarrierConfig> { Value = carrier });
            bool outbound = family == "outbound";
            // The last argument compares the doubles to 3 decimal places.
            Assert.Equal(center, IdenHelper.GetCenterFrequency(d), 3);
            Assert.Equal(span, IdenHelper.GetSpan(d));
            Assert.Equal(outbound, IdenHelper.IsOutbound(d));
            Assert.Equal(family == "random", IdenHelper.IsInboundRandom(d));
            Assert.Equal(family == "reserved", IdenHelper.IsInboundReserved(d));
            // Every inbound format expects gating and a magnitude trigger, and every outbound
            // format expects free run with no gate.
            Assert.Equal(!outbound, IdenHelper.UseGate(d));
            Assert.Equal(outbound ? TriggerType.FreeRun : TriggerType.Magnitude, IdenHelper.GetTriggerType(d));
        }

        /// <summary>
        /// Stub licence whose State is true but whose Property is a string, used for the wrong-type
        /// path; subscribing to StateChanged does nothing.
        /// </summary>
        private class WrongPropertyLicense : ILogicalLicenseInfo
        {
            public bool State { get { return true; } }
            public object Property { get { return "full"; } }
            public event EventHandler StateChanged { add { } remove { } }
        }

        [Theory]
        [InlineData("no info")]
        [InlineData("refused")]
        [InlineData("property of the wrong type")]
        public void LicenceWithoutGrantDisablesMeasurements(string path)
        {
            TestMode t = new TestMode();
            // Builds the three licence inputs: null, the handler's info for "IDEN", which this
            // test expects not to grant, or the stub.
            ILogicalLicenseInfo info = path == "no info" ? null
                : path == "refused" ? LicenseHandlerHelper.GetLicenseHandler().GetLicenseInfo("IDEN")
                : new WrongPropertyLicense();
            // Turns VECT and playback on first, so the asserts show that SetMeasurementLicense
            // turned them off rather than that they started off.
            t.Vect.Enabled = true;
            Set(t.App, NameStringApp.PlaybackEnabled, true);

            Call(t.App, "SetMeasurementLicense", info);

            Assert.False(t.Vect.Enabled);
            // Value returns object, so the expected value is compared as a boxed false.
            Assert.Equal(false, Value(t.App, NameStringApp.PlaybackEnabled));
        }

        [Fact]
        public void ReentrantPresetIsIgnored()
        {
            TestMode t = new TestMode();
            // GateView is set first so that the preset changes it and raises ValueChanged while
            // the preset is still running; the handler then changes ResBW and starts a second
            // preset.
            Set(t.Mon, "GateView", true);
            ((IParameter)t.Mon.DataDictionary["GateView"]).ValueChanged += delegate
            {
                Set(t.Vect, NameStringMeas.ResBW, 1000.0);
                t.App.Preset(true);
            };

            t.App.Preset(true);

            // ResBW still holding 1000 shows that the nested Preset call did nothing, since a
            // preset that ran would have reset it.
            Assert.Equal(1000.0, Value(t.Vect, NameStringMeas.ResBW));
        }

        /// <summary>
        /// Setting the input center moves the monitor to that value, choosing Out moves it to 851
        /// MHz as IdenHelper gives for Out, and a plain preset leaves 1 GHz.
        /// </summary>
        [Theory]
        [InlineData("VSA center", 807e6)]
        [InlineData("slot format", 851e6)]
        [InlineData("none", 1e9)]
        public void MonitorCenterFollowsWhateverStartedTheChange(string instigator, double expected)
        {
            TestMode t = new TestMode();
            if (instigator == "VSA center")
                Set(t.Mon, NameStringMeas.InputCenter, 807e6);
            else if (instigator == "slot format")
                Set(t.Mon, NameStringSharedIden.SlotFormat, IdenSlotFormat.Out);
            else
                t.Mon.Preset();

            // The monitor's own center and its input center must agree whichever change came
            // first.
            Assert.Equal(expected, Value(t.Mon, "Center Frequency"));
            Assert.Equal(expected, Value(t.Mon, NameStringMeas.InputCenter));
        }

        /// <summary>
        /// Carrier Config is expected enabled only for the two WiDEN formats, and Color Code only
        /// for the inbound reserved formats.
        /// </summary>
        [Theory]
        [InlineData(IdenSlotFormat.InRes, false, true)]
        [InlineData(IdenSlotFormat.InRand, false, false)]
        [InlineData(IdenSlotFormat.InResNew61, false, true)]
        [InlineData(IdenSlotFormat.InResNew61_T, false, true)]
        [InlineData(IdenSlotFormat.InResE61, false, true)]
        [InlineData(IdenSlotFormat.InWiden, true, false)]
        [InlineData(IdenSlotFormat.Out, false, false)]
        [InlineData(IdenSlotFormat.OutNew61, false, false)]
        [InlineData(IdenSlotFormat.OutWiden, true, false)]
        public void IdenSetupKeysAreEnabledPerSlotFormat(IdenSlotFormat format, bool carrier, bool colorCode)
        {
            TestMode t = new TestMode();
            Set(t.Vect, NameStringSharedIden.SlotFormat, format);
            t.Mode.ModeSetup();
            // Press fails the test if the IDEN key is disabled before it reads the submenu keys.
            t.Press("IDEN");
            Assert.Equal(carrier, t.Key("Carrier Config").Enabled);
            Assert.Equal(colorCode, t.Key("Color Code").Enabled);
        }

        /// <summary>
        /// CellF2 names the carrier only for WiDEN formats; for example, InRes with W100kHz still
        /// shows only "InRes".
        /// </summary>
        [Theory]
        [InlineData(IdenSlotFormat.InRes, WidenCarrierConfig.W100kHz, "iDEN", "InRes")]
        [InlineData(IdenSlotFormat.InRand, WidenCarrierConfig.W25kHz, "iDEN", "InRand")]
        [InlineData(IdenSlotFormat.InResE61, WidenCarrierConfig.W25kHz, "iDEN", "InResE61")]
        [InlineData(IdenSlotFormat.InResNew61, WidenCarrierConfig.W25kHz, "iDEN", "InResNew61")]
        [InlineData(IdenSlotFormat.InResNew61_T, WidenCarrierConfig.W25kHz, "iDEN", "InResNew61T")]
        [InlineData(IdenSlotFormat.InWiden, WidenCarrierConfig.W25kHz, "WiDEN", "InWiDEN 25kHz")]
        [InlineData(IdenSlotFormat.InWiden, WidenCarrierConfig.W75kHz, "WiDEN", "InWiDEN 75kHz")]
        [InlineData(IdenSlotFormat.Out, WidenCarrierConfig.W50kHz, "iDEN", "Out")]
        [InlineData(IdenSlotFormat.OutNew61, WidenCarrierConfig.W25kHz, "iDEN", "OutNew61")]
        [InlineData(IdenSlotFormat.OutWiden, WidenCarrierConfig.W50kHz, "WiDEN", "OutWiDEN 50kHz")]
        [InlineData(IdenSlotFormat.OutWiden, WidenCarrierConfig.W50kHzOuter, "WiDEN", "OutWiDEN 50kHz Out")]
        public void MonitorMeasBarNamesStandardSlotFormatAndCarrier(IdenSlotFormat format, WidenCarrierConfig carrier,
            string standard, string slot)
        {
            TestMode t = new TestMode();
            Set(t.Mon, NameStringSharedIden.SlotFormat, format);
            Set(t.Mon, NameStringSharedIden.CarrierConfig, carrier);
            IdenSpecMeasBar bar = new IdenSpecMeasBar((IdenMonitorSpectrum)t.Mon);
            // The bar is built after both parameters are set, and its event connections are made
            // before its cells are read.
            bar.InitializeValueChangedEvents(new Agilent.SA.Utils.EventConnectionManager());
            Assert.Equal(NameStringMeasBar.RadioStandard + standard, bar.CellE2);
            Assert.Equal(slot, bar.CellF2);
        }

        [Fact]
        public void RegisterMenuIsDisabledWithoutVsaMeasurement()
        {
            TestMode t = new TestMode();
            // Making MON current leaves no VSA measurement active, the condition this test depends
            // on.
            t.App.MakeCurrent(t.Mon);
            t.Mode.ModeSetup();
            t.Press("FixedEq");
            // Both presses assert their key is enabled, so the FixedEq and Reg menus stay
            // reachable even though every key inside Reg is expected disabled.
            t.Press("Reg");
            Assert.Equal(6, t.Panel.Keys.Count);
            Assert.All(t.Panel.Keys, k => Assert.False(k.Enabled));
        }
    }
}
