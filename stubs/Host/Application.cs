// Stand-in for the host program's application framework: the application and measurement bases,
// state factories and parameter sharing that a mode builds on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;
using Common.DR;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Application
{
    public interface IMeasurement
    {
        string Name { get; }
        IDataDictionary DataDictionary { get; }
        bool Enabled { get; set; }
        void Preset();
        void Start();
        void Pause();
        void Resume();
    }

    public interface IApplication
    {
        string Name { get; }
        IDataDictionary DataDictionary { get; }
        IDictionary<string, IMeasurement> Measurements { get; }
        IMeasurement CurrentMeasurement { get; }
        IMeasurement GetMeasurement(string name);
    }

    public enum MeasState { Idle, Running, Paused }

    /// <summary>
    /// A measurement: its parameters, their dependencies, and its run state. It starts disabled;
    /// the mode enables it.
    /// </summary>
    public abstract class MeasurementBase : IMeasurement
    {
        protected readonly DependencyResolver _dependencyResolver = new DependencyResolver();
        protected readonly object _ctrlSync = new object();

        protected MeasurementBase(IApplication parent, IMeasConfig config)
        {
            ParentApplication = parent;
            Name = config.Name;
            DataDictionary = new DataDictionary(key => (parent?.DataDictionary as DataDictionary)?.Own(key));
        }

        public string Name { get; private set; }
        public IDataDictionary DataDictionary { get; private set; }
        public IApplication ParentApplication { get; private set; }
        public DependencyResolver DependencyResolver { get { return _dependencyResolver; } }
        public bool Enabled { get; set; }
        public bool IsMeasPresetting { get; private set; }
        public MeasState State { get; private set; }
        /// <summary>The view this measurement draws into; null when disconnected.</summary>
        public object Display { get; internal set; }

        /// <summary>Runs the measurement's initialization steps, once, after it is created.</summary>
        public abstract void Initialize();

        /// <summary>Every parameter back to its default, then every dependency resolved.</summary>
        public virtual void Preset()
        {
            IsMeasPresetting = true;
            try
            {
                _dependencyResolver.Suspend(delegate { ResetToDefaults(DataDictionary); });
                _dependencyResolver.ResolveAll();
            }
            finally
            {
                IsMeasPresetting = false;
            }
            OnPresetted(this, EventArgs.Empty);
        }

        protected virtual void OnPresetted(object sender, EventArgs e)
        {
        }

        internal static void ResetToDefaults(IDataDictionary dictionary)
        {
            foreach (KeyValuePair<string, object> entry in ((DataDictionary)dictionary).Entries.ToList())
            {
                IParameter param = entry.Value as IParameter;
                if (param != null)
                    param.Value = param.DefaultValue;
            }
        }

        /// <summary>Runs the measurement; the host itself starts only enabled ones.</summary>
        public virtual void Start()
        {
            State = MeasState.Running;
        }

        public virtual void Pause()
        {
            if (State == MeasState.Running)
                State = MeasState.Paused;
        }

        public virtual void Resume()
        {
            if (State == MeasState.Paused)
                State = MeasState.Running;
        }

        public void DisconnectDisplay()
        {
            Display = null;
        }
    }

    /// <summary>
    /// A named set of parameters; its IParameter fields, and those in its IParameter array fields,
    /// go into the measurement's dictionary.
    /// </summary>
    public class StateFactoryBase
    {
        public StateFactoryBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal IEnumerable<IParameter> Parameters
        {
            get
            {
                for (Type type = GetType(); type != typeof(StateFactoryBase); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(this);
                        foreach (IParameter param in value as IParameter[] ?? new[] { value as IParameter })
                        {
                            if (param != null)
                                yield return param;
                        }
                    }
                }
            }
        }

        protected static P Make<P>(string key, object defaultValue) where P : IParameter, new()
        {
            P param = new P();
            param.Key = key;
            param.DisplayName = key;
            param.DefaultValue = defaultValue;
            param.Value = defaultValue;
            return param;
        }
    }

    /// <summary>
    /// The factories of one measurement. A shared factory is one instance per application, so
    /// every measurement that adds it holds the same parameter objects.
    /// </summary>
    public class StateFactoryManager
    {
        private readonly List<StateFactoryBase> _factories = new List<StateFactoryBase>();
        private readonly VsaApplicationBase _app;

        public StateFactoryManager(IApplication app)
        {
            _app = app as VsaApplicationBase;
        }

        public void Add(StateFactoryBase factory, bool shared)
        {
            if (shared && _app != null)
            {
                StateFactoryBase existing;
                if (_app.SharedFactories.TryGetValue(factory.Name, out existing))
                    factory = existing;
                else
                    _app.SharedFactories.Add(factory.Name, factory);
            }
            _factories.Add(factory);
        }

        public void Remove(string name)
        {
            _factories.RemoveAll(f => f.Name == name);
        }

        internal void Apply(IDataDictionary dictionary)
        {
            foreach (StateFactoryBase factory in _factories)
                foreach (IParameter param in factory.Parameters)
                    dictionary.Add(param.Key, param);
        }
    }

    public class SharingInfo
    {
        public SharingInfo(string sharedKey, object group, bool toOthers, bool fromOthers, object converter)
        {
        }
    }

    public class SharingTable : Dictionary<string, SharingInfo>
    {
    }
}

namespace Agilent.SA.Trigger
{
    /// <summary>Shares the backplane trigger lines between measurements; there are none here.</summary>
    public static class BackplaneTriggerParamSharing
    {
        public static void AddSharingInfo(Agilent.SA.Application.SharingTable table)
        {
        }
    }
}

namespace Agilent.SA.Application
{
    /// <summary>Keeps the parameters a sharing table names equal across the application's measurements.</summary>
    public static class StateSharing
    {
        public static void Configure(VsaApplicationBase app, SharingTable table)
        {
            app.ConfiguredSharing = table;
            foreach (IMeasurement meas in app.Measurements.Values)
                Connect(app, meas);
        }

        internal static void Connect(VsaApplicationBase app, IMeasurement meas)
        {
            foreach (string key in app.ConfiguredSharing.Keys)
            {
                IParameter param = ((DataDictionary)meas.DataDictionary).Own(key) as IParameter;
                if (param == null)
                    continue;
                param.ValueChanged += delegate
                {
                    if (!app.IsPresetting)
                        Copy(app, meas, key);
                };
            }
        }

        /// <summary>Copies the key's value from one measurement to the others that have it.</summary>
        internal static void Copy(VsaApplicationBase app, IMeasurement meas, string key)
        {
            IParameter param = (IParameter)((DataDictionary)meas.DataDictionary).Own(key);
            foreach (IMeasurement other in app.Measurements.Values)
            {
                IParameter copy = ((DataDictionary)other.DataDictionary).Own(key) as IParameter;
                if (other != meas && copy != null)
                    copy.Value = param.Value;
            }
        }
    }

    /// <summary>
    /// A mode's application: its measurements, the current one, its own parameters, SCPI and
    /// preset. Its dictionary falls back to the current measurement's.
    /// </summary>
    public class VsaApplicationBase : IApplication, IDisposable
    {
        protected ScpiExtender _scpiExtender = new ScpiExtender();
        protected SharingTable _sharingTable = new SharingTable();
        internal readonly Dictionary<string, StateFactoryBase> SharedFactories = new Dictionary<string, StateFactoryBase>();
        internal SharingTable ConfiguredSharing;

        public VsaApplicationBase()
        {
            DataDictionary dictionary = new DataDictionary(key => CurrentMeasurement?.DataDictionary[key]);
            DataDictionary = dictionary;
            dictionary.Add(NameStringApp.PlaybackEnabled, new BooleanParameter { Key = NameStringApp.PlaybackEnabled });
            dictionary.Add(NameStringApp.LicenseLevel, new EnumParameter<AppLicenseLevel> { Key = NameStringApp.LicenseLevel });
            foreach (string key in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
                dictionary.Add(key, new RelativeAmplitudeParameter { Key = key });
            dictionary.Add("ExtGainEnum", new EnumParameter<ExtGain> { Key = "ExtGainEnum" });
        }

        public string ApplicationName { get; set; }
        public string Name { get { return ApplicationName; } }
        public int HelpContext { get; set; }
        public IDataDictionary DataDictionary { get; private set; }
        public IDictionary<string, IMeasurement> Measurements { get; } = new Dictionary<string, IMeasurement>();
        public IMeasurement CurrentMeasurement { get; private set; }
        public event EventHandler CurrentMeasurementChanged;

        public IMeasurement GetMeasurement(string name)
        {
            IMeasurement meas;
            return Measurements.TryGetValue(name, out meas) ? meas : null;
        }

        public void AddMeasurement(IMeasurement meas)
        {
            Measurements[meas.Name] = meas;
            if (ConfiguredSharing != null)
                StateSharing.Connect(this, meas);
        }

        /// <summary>The Meas key's choice: a missing or disabled measurement is refused.</summary>
        public bool SelectMeasurement(string name)
        {
            IMeasurement meas = GetMeasurement(name);
            if (meas == null || !meas.Enabled)
                return false;
            MakeCurrent(meas);
            return true;
        }

        public void MakeCurrent(IMeasurement meas)
        {
            CurrentMeasurement = meas;
            CurrentMeasurementChanged?.Invoke(this, EventArgs.Empty);
        }

        public void EnableMeasurements(ArrayList list)
        {
            foreach (IMeasurement meas in list)
                meas.Enabled = true;
        }

        public void DisableMeasurements(ArrayList list)
        {
            foreach (IMeasurement meas in list)
                meas.Enabled = false;
        }

        internal bool IsPresetting { get; private set; }

        /// <summary>
        /// The application's defaults back and each measurement preset; then the current
        /// measurement's shared values are copied to the others.
        /// </summary>
        public virtual void Preset(bool ieee)
        {
            IsPresetting = true;
            try
            {
                MeasurementBase.ResetToDefaults(DataDictionary);
                foreach (IMeasurement meas in Measurements.Values)
                    meas.Preset();
            }
            finally
            {
                IsPresetting = false;
            }
            if (ConfiguredSharing != null && CurrentMeasurement != null)
            {
                foreach (string key in ConfiguredSharing.Keys)
                {
                    if (((DataDictionary)CurrentMeasurement.DataDictionary).Own(key) != null)
                        StateSharing.Copy(this, CurrentMeasurement, key);
                }
            }
        }

        public void Start()
        {
            DoStart();
        }

        protected virtual void DoStart()
        {
            if (CurrentMeasurement != null && CurrentMeasurement.Enabled)
                CurrentMeasurement.Start();
        }

        public ScpiTree CreateScpiTree()
        {
            ScpiTree tree = new ScpiTree();
            AddScpi(tree);
            return tree;
        }

        protected virtual void AddScpi(ScpiTree theTree)
        {
            theTree.Add("*RST", delegate { Preset(true); });
            _scpiExtender.AddTo(theTree);
        }

        protected void AddInitPauResCommands(ScpiTree theTree)
        {
            theTree.Add("INIT", delegate { RunnableMeasurement().Start(); });
            theTree.Add("INIT:PAUS", delegate { RunnableMeasurement().Pause(); });
            theTree.Add("INIT:RES", delegate { RunnableMeasurement().Resume(); });
        }

        private IMeasurement RunnableMeasurement()
        {
            IMeasurement meas = CurrentMeasurement;
            if (meas == null || !meas.Enabled)
                throw new ScpiException("-221,\"Settings conflict;measurement not licensed\"");
            return meas;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
