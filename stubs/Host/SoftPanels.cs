// Stand-in for the host program's softkey menus: panels of keys shown as a column of buttons,
// the container that opens them, and the VSA panel bases the mode's menus derive from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.UI.VSA.Common;
using Keysight.SA.Data;

namespace Agilent.SA.AppCommon
{
    public enum RotaryStyle { BinaryLabels }
    public enum BranchStyle { CenterInfo, DeviceLabel }
    public enum OneOfNBranchStyle { Branching, Wrap, CenterInfo, DeviceLabelCenterInfo }
    public enum ActiveFunctionStyle { Active }

    public interface ISoftKeyInfo
    {
        string Label { get; set; }
        int HelpContext { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
    }

    public interface IBranchSoftKeyInfo : ISoftKeyInfo
    {
        BranchStyle ButtonStyle { get; set; }
        SoftPanelActivationInfo BranchContext { get; set; }
    }

    public interface IRotarySoftKeyInfo : ISoftKeyInfo
    {
        RotaryStyle ButtonStyle { get; set; }
        IEnumParameter SelectedEnumParameter { get; set; }
        void AddElement(string label, object value);
    }

    public interface IOneOfNMenuSoftKeyInfo : ISoftKeyInfo
    {
        OneOfNBranchStyle ButtonStyle { get; set; }
        IParameter Param { get; set; }
        SoftPanelActivationInfo BranchContext { get; set; }
        void Add(object value, string label);
    }

    public interface IActiveFunctionSoftKeyInfo : ISoftKeyInfo
    {
        ActiveFunctionStyle ButtonStyle { get; set; }
        INumericParameter SelectedDataParameter { get; set; }
    }

    public interface IOneOfNSelectionSoftKeyInfo : ISoftKeyInfo
    {
        bool UserEnabled { get; set; }
    }

    /// <summary>A panel type to open, with the arguments its constructor takes after the dictionary.</summary>
    public class SoftPanelActivationInfo
    {
        public SoftPanelActivationInfo(Type panelType, object[] args = null)
        {
            PanelType = panelType;
            Args = args;
        }

        public Type PanelType { get; private set; }
        public object[] Args { get; private set; }
    }

    /// <summary>A key: a button showing its label and value; a press does the key's work.</summary>
    public abstract class SoftKeyInfo : ISoftKeyInfo
    {
        private bool _enabled = true;
        private bool _visible = true;
        internal Button Button;
        internal SoftPanel Panel;

        public string Label { get; set; }
        public int HelpContext { get; set; }
        public bool UserEnabled { get; set; }
        public bool Enabled { get { return _enabled; } set { _enabled = value; Refresh(); } }
        public bool Visible { get { return _visible; } set { _visible = value; Refresh(); } }

        /// <summary>The value shown under the label.</summary>
        public virtual string ValueText { get { return ""; } }
        protected virtual IParameter Bound { get { return null; } }

        public string Text
        {
            get { return (Bound?.DisplayName ?? Label) + (ValueText.Length > 0 ? "\n" + ValueText : ""); }
        }

        public abstract void Press();

        internal void Refresh()
        {
            if (Button == null)
                return;
            Button.Text = Text;
            Button.Enabled = Enabled;
            Button.Visible = Visible;
        }

        protected void Open(SoftPanelActivationInfo info)
        {
            Panel?.Owner?.SetContext(info);
        }

        /// <summary>Sets the parameter to the choice after its value, the first after the last.</summary>
        protected static void StepToNext(IParameter param, List<KeyValuePair<object, string>> choices)
        {
            int index = choices.FindIndex(c => Equals(c.Key, param.Value));
            param.Value = choices[(index + 1) % choices.Count].Key;
        }

        protected static string Show(object value, IList<KeyValuePair<object, string>> labels)
        {
            foreach (KeyValuePair<object, string> entry in labels)
            {
                if (Equals(entry.Key, value))
                    return entry.Value;
            }
            return Convert.ToString(value);
        }
    }

    public class BranchSoftKeyInfo : SoftKeyInfo, IBranchSoftKeyInfo
    {
        public BranchStyle ButtonStyle { get; set; }
        public SoftPanelActivationInfo BranchContext { get; set; }

        public override void Press()
        {
            if (BranchContext != null)
                Open(BranchContext);
        }
    }

    /// <summary>Binary labels: a press toggles between the two elements.</summary>
    public class RotarySoftKeyInfo : SoftKeyInfo, IRotarySoftKeyInfo
    {
        private readonly List<KeyValuePair<object, string>> _elements = new List<KeyValuePair<object, string>>();

        public RotaryStyle ButtonStyle { get; set; }
        public IEnumParameter SelectedEnumParameter { get; set; }
        protected override IParameter Bound { get { return SelectedEnumParameter; } }
        public override string ValueText { get { return Show(SelectedEnumParameter?.Value, _elements); } }

        public void AddElement(string label, object value)
        {
            _elements.Add(new KeyValuePair<object, string>(value, label));
        }

        public override void Press()
        {
            StepToNext(SelectedEnumParameter, _elements);
        }
    }

    /// <summary>
    /// One of N members: Wrap steps to the next member; otherwise a press opens the branch
    /// context, or else a menu of the members.
    /// </summary>
    public class OneOfNMenuSoftKeyInfo : SoftKeyInfo, IOneOfNMenuSoftKeyInfo
    {
        internal readonly List<KeyValuePair<object, string>> Members = new List<KeyValuePair<object, string>>();

        public OneOfNBranchStyle ButtonStyle { get; set; }
        public IParameter Param { get; set; }
        public SoftPanelActivationInfo BranchContext { get; set; }
        protected override IParameter Bound { get { return Param; } }
        public override string ValueText { get { return Show(Param?.Value, Members); } }

        public void Add(object value, string label)
        {
            Members.Add(new KeyValuePair<object, string>(value, label));
        }

        public override void Press()
        {
            if (ButtonStyle == OneOfNBranchStyle.Wrap)
                StepToNext(Param, Members);
            else
                Open(BranchContext ?? new SoftPanelActivationInfo(typeof(RegisterNameOneOfNMenuPanelInfo),
                    new object[] { this, null, null }));
        }
    }

    /// <summary>A press makes the key the active function; a typed number then sets its parameter.</summary>
    public class ActiveFunctionSoftKeyInfo : SoftKeyInfo, IActiveFunctionSoftKeyInfo
    {
        public ActiveFunctionStyle ButtonStyle { get; set; }
        public INumericParameter SelectedDataParameter { get; set; }
        protected override IParameter Bound { get { return SelectedDataParameter; } }
        public override string ValueText { get { return Convert.ToString(SelectedDataParameter?.Value); } }

        public override void Press()
        {
            if (Panel?.Owner != null)
                Panel.Owner.ActiveFunction = this;
        }
    }

    /// <summary>A member of a one-of-N menu; a press chooses it.</summary>
    public class OneOfNSelectionSoftKeyInfo : SoftKeyInfo, IOneOfNSelectionSoftKeyInfo
    {
        private readonly Func<object> _current;
        private readonly Action _choose;

        public OneOfNSelectionSoftKeyInfo(string label, object value, Func<object> current, Action<object> choose)
        {
            Label = label;
            Value = value;
            _current = current;
            _choose = delegate { choose(value); };
        }

        public object Value { get; private set; }
        public override string ValueText { get { return Equals(_current(), Value) ? "(selected)" : ""; } }

        public override void Press()
        {
            _choose();
        }
    }

    /// <summary>A key that runs a host action, such as choosing a measurement.</summary>
    public class ActionSoftKeyInfo : SoftKeyInfo
    {
        private readonly Action _action;

        public ActionSoftKeyInfo(string label, Action action)
        {
            Label = label;
            _action = action;
        }

        public override void Press()
        {
            _action();
        }
    }

    /// <summary>A menu: its keys, top to bottom.</summary>
    public class SoftPanel : FlowLayoutPanel
    {
        protected IDataDictionary _dataDictionary;
        private bool _initialized;
        internal SoftPanelContainer Owner;
        internal ApplicationView View;

        public SoftPanel(IDataDictionary data)
        {
            _dataDictionary = data;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            Dock = DockStyle.Fill;
        }

        public int HelpContext { get; set; }
        public List<SoftKeyInfo> Keys { get; } = new List<SoftKeyInfo>();

        /// <summary>The application's current measurement, when the panel is shown in a view.</summary>
        public IMeasurement Measurement
        {
            get { return View?.Application?.CurrentMeasurement; }
        }

        public void Add(ISoftKeyInfo key)
        {
            SoftKeyInfo info = (SoftKeyInfo)key;
            info.Panel = this;
            info.Button = new Button { Width = 170, Height = 50 };
            info.Button.Click += delegate
            {
                info.Press();
                Owner?.RefreshKeys();
            };
            info.Refresh();
            Keys.Add(info);
            Controls.Add(info.Button);
        }

        internal void EnsureInitialized()
        {
            if (_initialized)
                return;
            _initialized = true;
            InitializePanel();
        }

        protected internal virtual void InitializePanel()
        {
        }

        protected internal virtual void OnActiveContext(object sender, EventArgs e)
        {
        }

        protected internal virtual void ConnectEvents()
        {
        }

        protected internal virtual void DisconnectEvents()
        {
        }

        public void RefreshKeys()
        {
            foreach (SoftKeyInfo key in Keys)
                key.Refresh();
        }

        protected string ResString(ResourceManager resourceManager, string name)
        {
            return resourceManager?.GetString(name) ?? name;
        }
    }

    /// <summary>
    /// The softkey column: shows one panel at a time, remembers the ones it came from, and takes
    /// typed numbers for the active function.
    /// </summary>
    public class SoftPanelContainer : Panel
    {
        private readonly ApplicationView _view;
        private readonly Stack<SoftPanel> _history = new Stack<SoftPanel>();

        public SoftPanelContainer(ApplicationView view)
        {
            _view = view;
            Width = 180;
        }

        public SoftPanel Current { get; private set; }
        public ActiveFunctionSoftKeyInfo ActiveFunction { get; internal set; }

        /// <summary>Creates the panel with the view's dictionary and the info's arguments, and shows it.</summary>
        public void SetContext(SoftPanelActivationInfo info)
        {
            object[] args = info.Args == null
                ? new object[] { _view.DataDictionary }
                : new object[] { _view.DataDictionary, info.Args };
            Show((SoftPanel)Activator.CreateInstance(info.PanelType,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null));
        }

        public void Show(SoftPanel panel)
        {
            if (Current != null)
                _history.Push(Current);
            Activate(panel);
        }

        /// <summary>Returns to the panel shown before this one.</summary>
        public void Back()
        {
            if (_history.Count > 0)
                Activate(_history.Pop());
        }

        private void Activate(SoftPanel panel)
        {
            if (Current != null)
            {
                Current.DisconnectEvents();
                Controls.Remove(Current);
            }
            Current = panel;
            ActiveFunction = null;
            panel.Owner = this;
            panel.View = _view;
            panel.EnsureInitialized();
            panel.ConnectEvents();
            Controls.Add(panel);
            panel.OnActiveContext(this, EventArgs.Empty);
            panel.RefreshKeys();
        }

        /// <summary>A number typed for the active function.</summary>
        public void EnterNumber(string text)
        {
            ActiveFunction.SelectedDataParameter.Value = double.Parse(text, CultureInfo.InvariantCulture);
            RefreshKeys();
        }

        public void RefreshKeys()
        {
            if (Current == null)
                return;
            Current.RefreshKeys();
            Current.Invalidate();
        }
    }
}

namespace Agilent.SA.UI.VSA.Common
{
    /// <summary>A VSA menu: its null softkey fields are created before it lays out its keys.</summary>
    public class VsaPanelBase : SoftPanel
    {
        public VsaPanelBase(IDataDictionary data) : base(data)
        {
        }

        /// <summary>The resources of the panel's own type.</summary>
        protected ResourceManager ResourceMgr
        {
            get { return new ResourceManager(GetType()); }
        }

        protected internal override void InitializePanel()
        {
            for (Type type = GetType(); type != typeof(VsaPanelBase); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic |
                    BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(ISoftKeyInfo).IsAssignableFrom(field.FieldType) || field.GetValue(this) != null)
                        continue;
                    Type keyType = typeof(SoftKeyInfo).Assembly.GetType(
                        field.FieldType.Namespace + "." + field.FieldType.Name.Substring(1));
                    SoftKeyInfo key = (SoftKeyInfo)Activator.CreateInstance(keyType);
                    string name = field.Name.TrimStart('_');
                    key.Label = char.ToUpperInvariant(name[0]) + name.Substring(1);
                    field.SetValue(this, key);
                }
            }
        }

        protected void AddOneOfNMembers(Type enumType, string[] names, IOneOfNMenuSoftKeyInfo key,
            ResourceManager resourceManager)
        {
            AddOneOfNMembers(enumType, names, null, key, resourceManager);
        }

        protected void AddOneOfNMembers(Type enumType, string[] names, int[] helpContexts,
            IOneOfNMenuSoftKeyInfo key, ResourceManager resourceManager)
        {
            foreach (string name in names)
                key.Add(Enum.Parse(enumType, name), ResString(resourceManager, enumType.Name + "_" + name));
        }
    }

    /// <summary>
    /// The menu of an owner key's members (args[0]); a choice writes OneOfNParameter and goes back.
    /// </summary>
    public class RegisterNameOneOfNMenuPanelInfo : SoftPanel
    {
        private readonly IOneOfNMenuSoftKeyInfo _owner;

        public RegisterNameOneOfNMenuPanelInfo(IDataDictionary data, object[] args) : base(data)
        {
            _owner = (IOneOfNMenuSoftKeyInfo)args[0];
            foreach (KeyValuePair<object, string> member in ((OneOfNMenuSoftKeyInfo)_owner).Members)
            {
                OneOfNSelectionSoftKeyInfo key = new OneOfNSelectionSoftKeyInfo(member.Value, member.Key,
                    () => OneOfNParameter?.Value, Choose);
                InfoList.Add(key);
                Add(key);
            }
        }

        public IList InfoList { get; } = new ArrayList();

        protected virtual IParameter OneOfNParameter
        {
            get { return _owner.Param; }
        }

        private void Choose(object value)
        {
            OneOfNParameter.Value = value;
            Owner?.Back();
        }

        protected internal override void ConnectEvents()
        {
            OneOfNParameter.ValueChanged += OnParameterChanged;
        }

        protected internal override void DisconnectEvents()
        {
            OneOfNParameter.ValueChanged -= OnParameterChanged;
        }

        private void OnParameterChanged(object sender, EventArgs e)
        {
            RefreshKeys();
        }
    }
}

namespace Agilent.SA.UI.VSA.SoftPanels
{
    public class ExportDataPanel : SoftPanel
    {
        public ExportDataPanel(IDataDictionary data, IApplicationView view) : base(data)
        {
        }
    }

    public class RecallPanel : SoftPanel
    {
        public RecallPanel(IDataDictionary data) : base(data)
        {
            TraceUpdateButton = new BranchSoftKeyInfo { Label = "Trace Update" };
            Add(TraceUpdateButton);
        }

        public ISoftKeyInfo TraceUpdateButton { get; private set; }
    }

    public class ImportDataPanel : RecallPanel
    {
        public ImportDataPanel(IDataDictionary data, IApplicationView view) : base(data)
        {
        }
    }
}
