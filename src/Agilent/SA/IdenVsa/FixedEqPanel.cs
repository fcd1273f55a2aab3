/*
 * Builds the fixed-equalization soft panel. One selector binds the fixed EQ mode parameter to Off,
 * Normal and Invert choices. A second selector binds the equalization register parameter to six
 * register names, D1 to D6. The register key branches to the nested
 * RegisterNameOneOfNMenuPanelInfo, which gets the register key, the resource manager and the
 * current measurement as an argument array, and reads the measurement back from index 2. When that
 * measurement is absent, the nested menu shows its choices disabled and skips connecting and
 * disconnecting its events.
 */
using System.Resources;

using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.UI.VSA.Common;

using Keysight.SA.Data;


namespace Agilent.SA.IdenVsa
{
	public class FixedEqPanel : VsaPanelBase 
    {
        private IOneOfNMenuSoftKeyInfo _mode;
        private IOneOfNMenuSoftKeyInfo _reg;

		public FixedEqPanel(IDataDictionary data) : base(data)
		{
		}

		protected override void InitializePanel()
		{
			base.InitializePanel ();
            // ResourceMgr builds a new manager over ModeSetupPanel's resources on every access. It
            // is read once here, and that one manager serves every string lookup and is handed to
            // the nested menu.
            ResourceManager resManager = ResourceMgr;
            
			this.HelpContext = 29384; // IDD_VSAPanelsHelp.IDF_FIXED_EQUALIZATION;

            // Mode
            _mode.ButtonStyle = OneOfNBranchStyle.DeviceLabelCenterInfo;
            _mode.Add(FixedEQMode.Off, ResString(resManager, "FixedEQMode_Off"));
            _mode.Add(FixedEQMode.Normal, ResString(resManager, "FixedEQMode_Normal"));
            _mode.Add(FixedEQMode.Invert, ResString(resManager, "FixedEQMode_Invert"));
            _mode.Param = _dataDictionary[NameStringNewMeas.FixedEQMode] as IEnumParameter;
            _mode.HelpContext = 29385; // IDD_VSAPanelsHelp.IDF_EQ_MODE;
            this.Add(_mode);

            // Register Number
            _reg.ButtonStyle = OneOfNBranchStyle.CenterInfo;
            // The array order matters: the nested panel's constructor takes the measurement from
            // index 2.
            _reg.BranchContext = new SoftPanelActivationInfo(typeof(RegisterNameOneOfNMenuPanelInfo), 
                                                             new object[] { _reg, resManager, this.Measurement });
            _reg.Param = _dataDictionary[NameStringMeas.EqualizeReg] as IParameter;
            this.AddOneOfNMembers(typeof(RegisterNum), new string[] { "D1", "D2", "D3", "D4", "D5", "D6" }, _reg, resManager);
            _reg.HelpContext = 29386; // IDD_VSAPanelsHelp.IDF_EQ_REGISTER;
            this.Add(_reg);
        }

        protected ResourceManager ResourceMgr
        {
            get
            {
                return new ResourceManager(typeof(ModeSetupPanel));
            }
        }
    }


    //**********************************************************************
    //      REGISTER NAME ENUM ONE-OF-N MENU PANEL INFO CLASS
    //**********************************************************************
    internal class RegisterNameOneOfNMenuPanelInfo : Agilent.SA.UI.VSA.Common.RegisterNameOneOfNMenuPanelInfo
    {
        VsaMeasurementBase _meas;

        public RegisterNameOneOfNMenuPanelInfo(IDataDictionary data, object[] args) 
            : base(data, args)
        {
            // The `as` cast gives null when no VsaMeasurementBase was passed, which switches the
            // menu into the inert mode below.
            _meas = args[2] as VsaMeasurementBase;

            if (_meas == null)
            {
                // Each selection stays user-enabled but is marked disabled, so the list still
                // shows without a measurement behind it.
                for (int i = 0; i < InfoList.Count; i++)
                {
                    IOneOfNSelectionSoftKeyInfo info = InfoList[i] as IOneOfNSelectionSoftKeyInfo;
                    info.UserEnabled = true;
                    info.Enabled = false;
                }
            }
        }

        protected override void ConnectEvents()
        {
            // Events are wired only when a measurement was supplied.
            if (_meas != null)
                base.ConnectEvents();
        }

        protected override void DisconnectEvents()
        {
            if (_meas != null)
                base.DisconnectEvents();
        }

        /// <summary>
        /// Binds the menu to the same EqualizeReg dictionary entry as the register key in
        /// FixedEqPanel.
        /// </summary>
        protected override IParameter OneOfNParameter
        {
            get { return _dataDictionary[NameStringMeas.EqualizeReg] as IParameter; }
        }
    }
}
