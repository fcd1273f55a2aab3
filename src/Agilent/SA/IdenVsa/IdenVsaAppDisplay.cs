/*
 * Hosts the iDEN VSA measurement views in the application window. The constructor creates a view
 * container for each measurement the application provides and hooks each VSA view to this display.
 * It then registers export and import panels as this application's Save and Recall panels and
 * hides the Recall panel's trace-update button. The view matching the application's current
 * measurement becomes the active view. On dispose, every VSA measurement is disconnected from its
 * display before the base view is torn down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Display;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Vector;
using Agilent.SA.Measurements.Iden;
using Agilent.SA.Measurements.IdenPower;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.MotoTalk;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.VSA.Display;
using Agilent.SA.UI.VSA.SoftPanels;



namespace Agilent.SA.IdenVsa
{
	public class IdenVsaAppDisplay : ApplicationView
	{
		private System.ComponentModel.Container components = null;

        public IdenVsaAppDisplay(InstrumentStyle theStyle, IApplication theApp) : base(theStyle, theApp)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
            // Views must exist before ConnectMeasurementToDisplay runs, because it walks the view
            // table filled here.
            CreateMeasurementDisplay();

            ConnectMeasurementToDisplay();

            SoftPanel panel = new ExportDataPanel(DataDictionary, this);
            this.PanelBase.AppPanelProvider.Add(panel);

            // One save/recall UI object receives both registrations, keyed by the application
            // name. The panel variable is reused for the import panel.
            ISaveRecallUI ui = InstrumentServiceProvider.GetService<ISaveRecallService>() as ISaveRecallUI;
            ui.Register(SaveRecallPanelType.Save, theApp.Name, panel);

            panel = new ImportDataPanel(DataDictionary, this);
            this.PanelBase.AppPanelProvider.Add(panel);

            ui.Register(SaveRecallPanelType.Recall, theApp.Name, panel);

            InitializeRecallSoftPanel();
 		}

        #region Connect Measurements

        private void ConnectMeasurementToDisplay()
        {
            // With no application or measurement collection there is nothing to connect.
            if(this.Application == null || this.Application.Measurements == null)
                return;

            // Only values that are VsaMeasViewContainer instances are connected; other view types
            // in the table are passed over.
            IDictionaryEnumerator enumerator = this._measurementViews.GetEnumerator();
            while (enumerator.MoveNext())
            {
                VsaMeasViewContainer view = enumerator.Value as VsaMeasViewContainer;
                if(view != null)
                {
                    view.ConnectMeasurementToDisplay(this);
                }
            }

        }
        #endregion //Connect Measurements

        #region Measurement Display

        
        void CreateMeasurementDisplay()
        {
            if (this.Application == null)
                return;


            // Each measurement is looked up by name and gets a view only when the application
            // provides it. A missing measurement simply has no view.
            IMeasurement meas = this.Application.GetMeasurement(VectorMeasurement.MeasName);
            if (meas != null)
            {
                VectorMeasViewContainer vector = new IdenVectorMeasViewContainer(meas, this);
                AddView(meas, vector);
                if (this.Application.CurrentMeasurement.Name == meas.Name)
                    _currentMeasView = vector;
            }

            // The monitor-spectrum view is added by type, and unlike the others it is never
            // compared with the current measurement. So it cannot become the initial active view
            // here.
            meas = this.Application.GetMeasurement("MON");
            if (meas != null)
            {
                AddView(meas, typeof(IdenMonitoSpecViewContainer), null);
            }

            meas = this.Application.GetMeasurement(IdenPowerMeasurement.MeasName);
            if (meas != null)
            {
                IdenPowerMeasViewContainer view = new IdenPowerMeasViewContainer(meas, this);
                AddView(meas, view);
                if (this.Application.CurrentMeasurement.Name == meas.Name)
                    _currentMeasView = view;
            }

            meas = this.Application.GetMeasurement(DemodIdenMeasurement.MeasName);
            if (meas != null)
            {
                DemodIdenMeasViewContainer view = new DemodIdenMeasViewContainer(meas, this);
                AddView(meas, view);
                if (this.Application.CurrentMeasurement.Name == meas.Name)
                    _currentMeasView = view;
            }

            meas = this.Application.GetMeasurement(DemodMotoTalkMeasurement.MeasName);
            if (meas != null)
            {
                DemodMotoTalkMeasViewContainer view = new DemodMotoTalkMeasViewContainer(meas, this);
                AddView(meas, view);
                if (this.Application.CurrentMeasurement.Name == meas.Name)
                    _currentMeasView = view;
            }

            // If the current measurement matched none of the views built above,
            // ActiveMeasurementView is not assigned.
            if (_currentMeasView != null)
                ActiveMeasurementView = _currentMeasView;
        }

        #endregion //Measurement Display
        
        #region IDisposable implementation

        VsaMeasViewContainer VsaMeasView
        { 
            get
            {
                // Null when the current view is not a VSA container.
                return _currentMeasView as VsaMeasViewContainer;
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (this.Application != null && this.Application.Measurements != null)
                {
                    // Measurements that are not VsaMeasurementBase are skipped.
                    foreach (KeyValuePair<string, IMeasurement> meas in this.Application.Measurements)
                    {
                        VsaMeasurementBase mb = meas.Value as VsaMeasurementBase;
                        if (mb != null)
                            mb.DisconnectDisplay();
                    }
                }

				if( components != null )
					components.Dispose();
            }
            base.Dispose(disposing);
		}

        #endregion //IDisposable implementation

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // IdenVsaAppDisplay
            // 
            this.Size = new System.Drawing.Size(800, 273);
            this.Name = "IdenVsaAppDisplay";
            this.ResumeLayout(false);
		}

 		#endregion //Component Designer generated code

        private void InitializeRecallSoftPanel()
        {
            // Hide "trace update" button for Recall panel.
            RecallPanel recallPanel = this.PanelBase.AppPanelProvider[typeof(RecallPanel)] as RecallPanel;
            // If no RecallPanel is registered with the provider, nothing is hidden.
            if (recallPanel != null)
            {
                recallPanel.TraceUpdateButton.Visible = false;
            }

        }

        protected override void ProcessModeSetup()
        {
            // Overrides the base handling so mode setup always opens ModeSetupPanel in the soft
            // panel container.
            _softPanelContainer.SetContext(new SoftPanelActivationInfo(typeof(ModeSetupPanel)));
        }        
	}
}
