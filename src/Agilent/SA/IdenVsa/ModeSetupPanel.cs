/*
 * Builds the mode setup soft panel that the display's ProcessModeSetup opens. It holds a
 * two-position mirror-spectrum key bound to the MirrorSpectrum parameter with Normal and Invert
 * choices. Two branch keys open FixedEqPanel and IDENSetupPanel. Its resources are also used by
 * FixedEqPanel.
 */
using System.Resources;

using Agilent.SA.AppCommon;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.UI.VSA.Common;

using Keysight.SA.Data;

namespace Agilent.SA.IdenVsa
{
	internal class ModeSetupPanel : VsaPanelBase
    {
        private IRotarySoftKeyInfo _mirror;
        private IBranchSoftKeyInfo _fixedEq;
        private IBranchSoftKeyInfo _iDEN;

        public ModeSetupPanel(IDataDictionary data) : base(data)
		{
		}

		protected override void InitializePanel()
		{
			base.InitializePanel ();
            ResourceManager resManager = ResourceMgr;
            HelpContext = 29382; // IDD_VSAPanelsHelp.MODE_SETUP_PANEL;
            
			// Mirror Spectrum
			_mirror.ButtonStyle = RotaryStyle.BinaryLabels;
            _mirror.AddElement(ResString(resManager, "_mirror_LeftLabel"), SpectrumOrderType.Normal);     //"Normal"
            _mirror.AddElement(ResString(resManager, "_mirror_RightLabel"), SpectrumOrderType.Invert);     //"Invert"
            // The `as` cast leaves the key unbound if the dictionary entry is not an enum
            // parameter.
            _mirror.SelectedEnumParameter = this._dataDictionary[NameStringMeas.MirrorSpectrum] as IEnumParameter;
            _mirror.HelpContext = 29383; // IDD_VSAPanelsHelp.MIRROR_SPECTRUM;
			Add(_mirror);

			// Fixed Equalization Softkey
			_fixedEq.ButtonStyle = BranchStyle.CenterInfo;
            _fixedEq.BranchContext = new SoftPanelActivationInfo(typeof(FixedEqPanel));
			_fixedEq.HelpContext = 29384; // IDD_VSAPanelsHelp.IDF_FIXED_EQUALIZATION;
			Add(_fixedEq);

            // Unlike the two keys above, the iDEN branch is given no help context of its own.
            _iDEN.ButtonStyle = BranchStyle.DeviceLabel;
            _iDEN.BranchContext = new SoftPanelActivationInfo(typeof(IDENSetupPanel));
			Add(_iDEN);
		}
	}
}
