// Stand-in for the host program's data library: parameters and the data dictionary the mode's
// measurements, panels and application read and write.
using System;
using System.Collections.Generic;

namespace Keysight.SA.Data
{
    public interface IDataObject
    {
        object Value { get; set; }
    }

    public interface IParameter : IDataObject
    {
        string Key { get; set; }
        string DisplayName { get; set; }
        object DefaultValue { get; set; }
        bool Enabled { get; set; }
        event EventHandler ValueChanged;
        event EventHandler EnabledChanged;
    }

    public interface IBooleanParameter : IParameter
    {
        new bool Value { get; set; }
        new bool DefaultValue { get; set; }
    }

    public interface INumericParameter : IParameter
    {
        new double Value { get; set; }
        new double DefaultValue { get; set; }
    }

    public interface IDoubleParameter : INumericParameter { }
    public interface IFrequencyParameter : IDoubleParameter { }
    public interface IRelativeAmplitudeParameter : IDoubleParameter { }

    public interface ITimeParameter : IDoubleParameter
    {
        FixedAccuracy Accuracy { get; set; }
        bool AllowReentrantCalls { get; set; }
        bool CustomerVisible { get; set; }
        string DisabledErrorMessage { get; set; }
        object DynamicMax { get; set; }
        object DynamicMin { get; set; }
        object EntryQuantizer { get; set; }
        string FormatString { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        bool NanAllowed { get; set; }
    }

    public interface IEnumParameter : IParameter { }

    public interface IEnumParameter<T> : IEnumParameter
    {
        new T Value { get; set; }
        new T DefaultValue { get; set; }
        int SaveRecallType { get; set; }
    }

    /// <summary>A value with a default; ValueChanged and EnabledChanged fire only on a real change.</summary>
    public class Parameter<T> : IParameter
    {
        private T _value;
        private bool _enabled = true;

        public string Key { get; set; }
        public string DisplayName { get; set; }
        public T DefaultValue { get; set; }
        public event EventHandler ValueChanged;
        public event EventHandler EnabledChanged;

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        object IDataObject.Value { get { return Value; } set { Value = Cast(value); } }
        object IParameter.DefaultValue { get { return DefaultValue; } set { DefaultValue = Cast(value); } }

        private static T Cast(object value)
        {
            if (value is T)
                return (T)value;
            if (typeof(T).IsEnum)
                return (T)Enum.ToObject(typeof(T), value);
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToString()
        {
            return Convert.ToString(_value);
        }
    }

    public class BooleanParameter : Parameter<bool>, IBooleanParameter { }
    public class DoubleParameter : Parameter<double>, IDoubleParameter { }
    public class FrequencyParameter : Parameter<double>, IFrequencyParameter { }
    public class RelativeAmplitudeParameter : Parameter<double>, IRelativeAmplitudeParameter { }

    public class TimeParameter : Parameter<double>, ITimeParameter
    {
        public FixedAccuracy Accuracy { get; set; }
        public bool AllowReentrantCalls { get; set; }
        public bool CustomerVisible { get; set; }
        public string DisabledErrorMessage { get; set; }
        public object DynamicMax { get; set; }
        public object DynamicMin { get; set; }
        public object EntryQuantizer { get; set; }
        public string FormatString { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public bool NanAllowed { get; set; }
    }

    public class EnumParameter<T> : Parameter<T>, IEnumParameter<T>
    {
        public EnumParameter() { }

        public EnumParameter(bool saveRecall, object owner) { }

        public int SaveRecallType { get; set; }
    }

    public class FixedAccuracy
    {
        public FixedAccuracy(int digits)
        {
        }
    }

    /// <summary>An action without a value, such as a key press or a SCPI command.</summary>
    public class ImmediateAction : Parameter<bool>
    {
        public event EventHandler Executed;

        public void Execute()
        {
            Executed?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IDataDictionary
    {
        void Add(string key, object value);
        object this[string key] { get; set; }
        object SafeGet(string key);
        T SafeGet<T>(string key) where T : class;
    }

    /// <summary>Entries by key; a missing key is looked up in the fallback, then gives null.</summary>
    public class DataDictionary : IDataDictionary
    {
        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();
        private readonly Func<string, object> _fallback;

        public DataDictionary(Func<string, object> fallback = null)
        {
            _fallback = fallback;
        }

        /// <summary>This dictionary's own entries, without the fallback's.</summary>
        public IEnumerable<KeyValuePair<string, object>> Entries
        {
            get { return _entries; }
        }

        public void Add(string key, object value)
        {
            _entries[key] = value;
        }

        public object this[string key]
        {
            get
            {
                object value;
                if (_entries.TryGetValue(key, out value))
                    return value;
                return _fallback == null ? null : _fallback(key);
            }
            set { _entries[key] = value; }
        }

        public object SafeGet(string key)
        {
            return this[key];
        }

        public T SafeGet<T>(string key) where T : class
        {
            return this[key] as T;
        }

        /// <summary>This dictionary's own entry for the key, or null.</summary>
        public object Own(string key)
        {
            object value;
            return _entries.TryGetValue(key, out value) ? value : null;
        }
    }
}
