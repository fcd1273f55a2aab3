// Stand-in for the host program's display: the application view, the measurement view containers
// with their meas bars (a list of the measurement's parameters stands in for the trace display),
// the save/recall service and the UI helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Application.Layout;
using Agilent.SA.Display;
using Agilent.SA.Measurements.VSA.Display;
using Agilent.SA.Utils;
using Keysight.SA.Data;

namespace Agilent.SA.Display
{
    /// <summary>
    /// Gives the tests a minimal display layer. ApplicationView keeps one entry per measurement in
    /// a hashtable, builds a type-registered view through Activator on its first GetView, and docks
    /// that view when the application's current measurement changes. Measurement view containers
    /// list the parameters in their data dictionary and refresh each row through value-changed
    /// handlers that an EventConnectionManager collects and removes on dispose. A static service
    /// list hands out save/recall panels keyed by panel type and application name.
    /// </summary>
    public class InstrumentStyle
    {
        public Font Font { get; } = SystemFonts.DefaultFont;
    }
}

namespace Agilent.SA.Utils
{
    public static class IoUtils
    {
        /// <summary>No preselector here, so no preselector SCPI.</summary>
        public static bool PreselScpiAvailable
        {
            get { return false; }
        }
    }

    /// <summary>Centers the preselector; there is no preselector here.</summary>
    public class CommonPreselectorCenter
    {
    }

    public static class ControlsHelper
    {
        /// <summary>Runs on the control's thread; at once when the control has no handle.</summary>
        public static void SafeBeginInvoke(Control control, MethodInvoker method)
        {
            if (control.IsHandleCreated && !control.IsDisposed)
                control.BeginInvoke(method);
            else
                method();
        }
    }

    public class MessageLogger
    {
        public static MessageLogger Instance { get; } = new MessageLogger();

        public void Publish(string source, EventLogEntryType type, string message)
        {
            Console.Error.WriteLine("{0} {1}: {2}", type, source, message);
        }
    }

    /// <summary>Value-changed handlers of one view, disconnected together.</summary>
    public class EventConnectionManager
    {
        private readonly List<KeyValuePair<IParameter, EventHandler>> _connections =
            new List<KeyValuePair<IParameter, EventHandler>>();

        public void Add(Keysight.SA.Data.IDataObject data, EventHandler handler)
        {
            IParameter param = (IParameter)data;
            param.ValueChanged += handler;
            _connections.Add(new KeyValuePair<IParameter, EventHandler>(param, handler));
        }

        public void DisconnectAll()
        {
            foreach (KeyValuePair<IParameter, EventHandler> connection in _connections)
                connection.Key.ValueChanged -= connection.Value;
            _connections.Clear();
        }
    }
}

namespace Agilent.SA.InstInterfaces
{
    public enum SaveRecallPanelType { Save, Recall }

    public interface ISaveRecallService
    {
        SoftPanel GetPanel(SaveRecallPanelType type, string applicationName);
    }

    public interface ISaveRecallUI
    {
        void Register(SaveRecallPanelType type, string applicationName, SoftPanel panel);
    }

    /// <summary>The panels that the host's Save and Recall keys show, per application.</summary>
    internal class SaveRecallService : ISaveRecallService, ISaveRecallUI
    {
        private readonly Dictionary<string, SoftPanel> _panels = new Dictionary<string, SoftPanel>();

        public void Register(SaveRecallPanelType type, string applicationName, SoftPanel panel)
        {
            _panels[type + "/" + applicationName] = panel;
        }

        public SoftPanel GetPanel(SaveRecallPanelType type, string applicationName)
        {
            SoftPanel panel;
            return _panels.TryGetValue(type + "/" + applicationName, out panel) ? panel : null;
        }
    }

    public static class InstrumentServiceProvider
    {
        private static readonly object[] Services = { new SaveRecallService() };

        public static T GetService<T>() where T : class
        {
            return Services.OfType<T>().FirstOrDefault();
        }
    }
}

namespace Agilent.SA.Application.Controls
{
    public interface IApplicationView
    {
    }

    public class AppPanelProvider
    {
        private readonly List<SoftPanel> _panels = new List<SoftPanel>();

        public void Add(SoftPanel panel)
        {
            _panels.Add(panel);
        }

        /// <summary>The first panel of the type or a subtype; null when there is none.</summary>
        public SoftPanel this[Type type]
        {
            get { return _panels.FirstOrDefault(type.IsInstanceOfType); }
        }
    }

    public class PanelBase
    {
        public AppPanelProvider AppPanelProvider { get; } = new AppPanelProvider();
    }

    /// <summary>
    /// A mode's view: one view per measurement, the active one shown; a view registered by type
    /// is made when its measurement becomes current.
    /// </summary>
    public class ApplicationView : UserControl, IApplicationView
    {
        protected Hashtable _measurementViews = new Hashtable();
        protected Control _currentMeasView;
        protected SoftPanelContainer _softPanelContainer;
        private Control _activeView;

        public ApplicationView(InstrumentStyle theStyle, IApplication theApp)
        {
            Font = theStyle.Font;
            Application = theApp;
            DataDictionary = theApp?.DataDictionary;
            _softPanelContainer = new SoftPanelContainer(this);
            VsaApplicationBase app = theApp as VsaApplicationBase;
            if (app != null)
                app.CurrentMeasurementChanged += OnCurrentMeasurementChanged;
        }

        public IApplication Application { get; private set; }
        public IDataDictionary DataDictionary { get; private set; }
        public PanelBase PanelBase { get; } = new PanelBase();
        public SoftPanelContainer SoftPanels { get { return _softPanelContainer; } }

        public Control ActiveMeasurementView
        {
            get { return _activeView; }
            set
            {
                if (_activeView != null)
                    Controls.Remove(_activeView);
                _activeView = value;
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
            }
        }

        protected void AddView(IMeasurement meas, Control view)
        {
            _measurementViews[meas] = view;
        }

        protected void AddView(IMeasurement meas, Type viewType, object[] args)
        {
            _measurementViews[meas] = viewType;
        }

        /// <summary>The measurement's view, made from its type on first use; null when it has none.</summary>
        public Control GetView(IMeasurement meas)
        {
            Type type = _measurementViews[meas] as Type;
            if (type != null)
                _measurementViews[meas] = Activator.CreateInstance(type, meas, this);
            return _measurementViews[meas] as Control;
        }

        private void OnCurrentMeasurementChanged(object sender, EventArgs e)
        {
            Control view = GetView(Application.CurrentMeasurement);
            if (view != null)
                ActiveMeasurementView = view;
        }

        /// <summary>The host's Mode Setup key.</summary>
        protected internal virtual void ProcessModeSetup()
        {
        }

        protected override void Dispose(bool disposing)
        {
            VsaApplicationBase app = Application as VsaApplicationBase;
            if (disposing && app != null)
                app.CurrentMeasurementChanged -= OnCurrentMeasurementChanged;
            base.Dispose(disposing);
        }
    }

    /// <summary>A measurement's view: its meas bar over its parameters, kept current.</summary>
    public class MeasViewContainer : UserControl
    {
        private readonly ListView _list = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };

        public MeasViewContainer(IMeasurement theMeas, IApplicationView parentView)
        {
            Measurement = theMeas;
            _list.Columns.Add("Parameter", 220);
            _list.Columns.Add("Value", 200);
            Controls.Add(_list);
            foreach (KeyValuePair<string, object> entry in ((DataDictionary)theMeas.DataDictionary).Entries)
            {
                IParameter param = entry.Value as IParameter;
                if (param == null)
                    continue;
                ListViewItem item = _list.Items.Add(entry.Key);
                item.SubItems.Add(param.ToString());
                EventConnectionManager.Add(param, delegate
                {
                    ControlsHelper.SafeBeginInvoke(this, delegate { item.SubItems[1].Text = param.ToString(); });
                });
            }
        }

        public IMeasurement Measurement { get; private set; }
        public EventConnectionManager EventConnectionManager { get; } = new EventConnectionManager();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                EventConnectionManager.DisconnectAll();
            base.Dispose(disposing);
        }
    }
}

namespace Agilent.SA.Application.Layout
{
    /// <summary>A measurement bar: named cells shown in one line.</summary>
    public class MeasBar : UserControl
    {
        private readonly SortedDictionary<string, string> _cells = new SortedDictionary<string, string>();
        private readonly Label _label = new Label { Dock = DockStyle.Fill };

        public MeasBar()
        {
            Dock = DockStyle.Top;
            Height = 28;
            Controls.Add(_label);
        }

        public string CellB3 { get { return Cell("B3"); } set { SetCell("B3", value); } }
        public string CellE2 { get { return Cell("E2"); } set { SetCell("E2", value); } }
        public string CellF2 { get { return Cell("F2"); } set { SetCell("F2", value); } }
        public string CellG2 { get { return Cell("G2"); } set { SetCell("G2", value); } }

        private string Cell(string name)
        {
            string text;
            return _cells.TryGetValue(name, out text) ? text : "";
        }

        private void SetCell(string name, string text)
        {
            _cells[name] = text;
            _label.Text = string.Join("   ", _cells.Values.Where(v => v.Length > 0));
        }
    }

    /// <summary>The swept measurements' bar: center frequency and span until a mode fills its cells.</summary>
    public class CommonMeasBar : MeasBar
    {
        public CommonMeasBar(IMeasurement meas, bool showAverage, bool showGate, bool showTrigger, bool showRadio)
        {
            DataDictionary = meas.DataDictionary;
        }

        public IDataDictionary DataDictionary { get; private set; }

        public virtual void InitializeValueChangedEvents(EventConnectionManager eventConnectManager)
        {
            CellB3 = "Center Freq: " + DataDictionary["Center Frequency"];
            CellG2 = "Span: " + DataDictionary["Span"];
        }
    }
}

namespace Agilent.SA.Measurements.VSA.Display
{
    public class VsaMeasBar : MeasBar
    {
        public VsaMeasBar(EventConnectionManager eventConnectionManager, bool showAverage, bool showTrigger, bool showRadio)
        {
        }
    }

    public class VsaMeasViewContainer : MeasViewContainer
    {
        public VsaMeasViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
            Controls.Add(CreateMeasurementBar());
        }

        protected virtual VsaMeasBar CreateMeasurementBar()
        {
            return new VsaMeasBar(EventConnectionManager, false, false, false);
        }

        /// <summary>The measurement draws into this view from now on.</summary>
        public void ConnectMeasurementToDisplay(ApplicationView view)
        {
            ((MeasurementBase)Measurement).Display = this;
        }
    }
}

namespace Agilent.SA.Measurements.Vector
{
    public class VectorMeasViewContainer : VsaMeasViewContainer
    {
        public VectorMeasViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
        }
    }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class MonitorSpecViewContainer : MeasViewContainer
    {
        protected CommonMeasBar m_measBar;

        public MonitorSpecViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
            CreateMeasurementBar();
        }

        protected virtual void CreateMeasurementBar()
        {
            m_measBar = new CommonMeasBar(Measurement, false, true, false, false);
            Controls.Add(m_measBar);
            m_measBar.InitializeValueChangedEvents(EventConnectionManager);
        }
    }
}
