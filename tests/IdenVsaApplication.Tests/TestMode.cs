/*
 * Loads the IdenVsa mode and gives tests short names for its application, the VECT and MON
 * measurements and the current soft panel. Static helpers read and write parameters by key, Press
 * and Key find soft keys by label prefix, and Call reaches non-public methods through reflection.
 * The assembly attribute makes tests run one at a time.
 */
using System.Linq;
using System.Reflection;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Keysight.SA.Data;
using Xunit;
using Xsa.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdenVsaApplication.Tests
{
    /// <summary>The mode as the host loads it, with the names the tests reach it by.</summary>
    internal class TestMode
    {
        /// <summary>
        /// Each TestMode loads its own mode, so each test starts from a freshly loaded mode.
        /// </summary>
        public readonly Mode Mode = Mode.Load("IdenVsa.mode");

        public VsaApplicationBase App { get { return Mode.Application; } }
        /// <summary>
        /// Looked up again on every access; the cast fails if the measurement is not a
        /// MeasurementBase.
        /// </summary>
        public MeasurementBase Vect { get { return (MeasurementBase)App.GetMeasurement("VECT"); } }
        public MeasurementBase Mon { get { return (MeasurementBase)App.GetMeasurement("MON"); } }
        /// <summary>
        /// Read on every access, so after Press it returns whichever panel is now shown.
        /// </summary>
        public SoftPanel Panel { get { return Mode.View.SoftPanels.Current; } }

        public static object Value(IMeasurement meas, string key)
        {
            return Value(meas.DataDictionary, key);
        }

        public static object Value(IApplication app, string key)
        {
            return Value(app.DataDictionary, key);
        }

        public static object Value(IDataDictionary data, string key)
        {
            // Throws if the entry under key is not an IParameter.
            return ((IParameter)data[key]).Value;
        }

        public static void Set(IMeasurement meas, string key, object value)
        {
            ((IParameter)meas.DataDictionary[key]).Value = value;
        }

        public static void Set(IApplication app, string key, object value)
        {
            ((IParameter)app.DataDictionary[key]).Value = value;
        }

        /// <summary>Presses the current panel's key whose label or parameter name starts so.</summary>
        public void Press(string label)
        {
            SoftKeyInfo key = Key(label);
            // Fails with the label in the message rather than pressing a disabled key.
            Assert.True(key.Enabled, label + " is disabled");
            key.Press();
        }

        public SoftKeyInfo Key(string label)
        {
            // Takes the first key in panel order whose text starts with label, so "Reg" would also
            // match a later "Register" key; throws if none match.
            return Panel.Keys.First(k => k.Text.StartsWith(label));
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Exactly one non-public instance method must match both the name and the argument
            // count; none or two such overloads make Single throw.
            return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
        }
    }
}
