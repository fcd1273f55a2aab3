// Stand-in for the host program (xSA.exe): loads a mode from its mode file and shows it in a
// window with the softkeys and the host's keys; lines typed on standard input run as SCPI.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Display;
using Agilent.SA.InstInterfaces;
using Agilent.Physics;
using Keysight.Ccl.Api.UI.Scpi;
using Xsa.Measurement.Core;

namespace Xsa.Host
{
    /// <summary>A loaded mode: its application, its view and its SCPI commands.</summary>
    public class Mode
    {
        public VsaApplicationBase Application { get; private set; }
        public ApplicationView View { get; private set; }
        public ScpiTree Scpi { get; private set; }

        /// <summary>
        /// Loads the mode file's assembly, creates the application and each measurement,
        /// initializes them, makes the first current, presets and starts, then creates the view.
        /// </summary>
        public static Mode Load(string modeFile)
        {
            XElement mode = XElement.Load(modeFile);
            string assemblyFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(modeFile)),
                (string)mode.Attribute("assembly"));
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(
                a => a.GetName().Name == Path.GetFileNameWithoutExtension(assemblyFile))
                ?? Assembly.LoadFrom(assemblyFile);

            VsaApplicationBase app = (VsaApplicationBase)Activator.CreateInstance(
                assembly.GetType((string)mode.Attribute("application"), true), true);
            foreach (XElement element in mode.Elements("Measurement"))
            {
                object[] services =
                {
                    app, new VsaBaseMeasConfig((string)element.Attribute("name")),
                    new PhysicsRequestFactory(), new MessageService(),
                };
                ConstructorInfo constructor = assembly.GetType((string)element.Attribute("class"), true)
                    .GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
                MeasurementBase meas = (MeasurementBase)constructor.Invoke(constructor.GetParameters()
                    .Select(p => services.First(p.ParameterType.IsInstanceOfType)).ToArray());
                meas.Initialize();
                app.AddMeasurement(meas);
            }

            app.MakeCurrent(app.Measurements.Values.First());
            app.Preset(false);
            app.Start();
            ApplicationView view = (ApplicationView)Activator.CreateInstance(
                assembly.GetType((string)mode.Attribute("view"), true), new InstrumentStyle(), app);
            return new Mode { Application = app, View = view, Scpi = app.CreateScpiTree() };
        }

        /// <summary>The host's Meas key: a menu of the measurements; disabled ones are greyed.</summary>
        public void ShowMeasMenu()
        {
            SoftPanel menu = new SoftPanel(Application.DataDictionary);
            foreach (IMeasurement meas in Application.Measurements.Values)
            {
                string name = meas.Name;
                menu.Add(new ActionSoftKeyInfo(name, delegate
                {
                    if (Application.SelectMeasurement(name))
                        View.SoftPanels.Back();
                }) { Enabled = meas.Enabled });
            }
            View.SoftPanels.Show(menu);
        }

        /// <summary>The host's Save or Recall key: the panel registered for this application.</summary>
        public void ShowSaveRecall(SaveRecallPanelType type)
        {
            SoftPanel panel = InstrumentServiceProvider.GetService<ISaveRecallService>().GetPanel(type, Application.Name);
            if (panel != null)
                View.SoftPanels.Show(panel);
        }

        public void ModeSetup()
        {
            View.ProcessModeSetup();
        }
    }

    public static class Program
    {
        private static SoftPanelContainer _softPanels;

        [STAThread]
        public static void Main(string[] args)
        {
            Mode mode = Mode.Load(args.Length > 0
                ? args[0]
                : Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.mode").First());
            _softPanels = mode.View.SoftPanels;
            Form form = new Form { Text = "xSA - " + mode.Application.Name, Width = 1000, Height = 700 };
            FlowLayoutPanel hostKeys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            AddKey(hostKeys, "Mode Setup", mode.ModeSetup);
            AddKey(hostKeys, "Meas", mode.ShowMeasMenu);
            AddKey(hostKeys, "Preset", delegate { mode.Application.Preset(false); });
            AddKey(hostKeys, "Save", delegate { mode.ShowSaveRecall(SaveRecallPanelType.Save); });
            AddKey(hostKeys, "Recall", delegate { mode.ShowSaveRecall(SaveRecallPanelType.Recall); });
            TextBox entry = new TextBox { Dock = DockStyle.Bottom };
            entry.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter && mode.View.SoftPanels.ActiveFunction != null)
                    Report(delegate { mode.View.SoftPanels.EnterNumber(entry.Text); });
            };
            mode.View.Dock = DockStyle.Fill;
            mode.View.SoftPanels.Dock = DockStyle.Right;
            mode.View.SoftPanels.Controls.Add(entry);
            form.Controls.Add(mode.View);
            form.Controls.Add(mode.View.SoftPanels);
            form.Controls.Add(hostKeys);
            form.Shown += delegate { new Thread(() => ReadScpi(form, mode)) { IsBackground = true }.Start(); };
            System.Windows.Forms.Application.Run(form);
        }

        private static void AddKey(Control keys, string label, Action press)
        {
            Button button = new Button { Text = label, Width = 100 };
            button.Click += delegate { Report(press); };
            keys.Controls.Add(button);
        }

        private static void ReadScpi(Form form, Mode mode)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string command = line;
                if (command.Trim().Length > 0)
                    form.BeginInvoke((MethodInvoker)delegate { Report(delegate { mode.Scpi.Execute(command); }); });
            }
        }

        private static void Report(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR: " + (e.InnerException ?? e).Message);
            }
            _softPanels.RefreshKeys();
        }
    }
}
