/*
 * Builds the IDEN mode setup soft-key panel. InitializePanel binds four keys to shared
 * data-dictionary parameters (modulation format, slot format, color code and carrier
 * configuration) and registers their menu choices and help contexts. UpdateKey then enables or
 * disables the color-code and carrier-config keys from the current slot format. It runs when the
 * panel becomes the active context and on every paint, so the enable state follows slot-format
 * changes without its own change notification.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using Keysight.SA.Data;

using Agilent.SA.UI.VSA.Common;
using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements;

namespace Agilent.SA.IdenVsa
{
    public class IDENSetupPanel : VsaPanelBase
    {
        public IDENSetupPanel( IDataDictionary data ) : base( data )
        {
        }


        protected override void InitializePanel()
        {
            // Base initialization runs first, so the panel's data dictionary and soft-key plumbing
            // exist before any key is bound and added.
            base.InitializePanel();

            // Define the resource manager for resource lookup for UI language ( Also used by "Add" fctns)
            ResourceManager resourceMgr = ResourceMgr;

            HelpContext = 29407;

            _mqamFmt.ButtonStyle = OneOfNBranchStyle.Branching;
            _mqamFmt.Param = _dataDictionary[NameStringSharedIden.ModType] as Keysight.SA.Data.IEnumParameter;
            _mqamFmt.HelpContext = 29387;
            // The member names and help contexts correspond by position, with three of each here,
            // so keep both arrays the same length and order when adding a member.
            AddOneOfNMembers( typeof( IdenFormat ), new string[] { "QPSK", "QAM16", "QAM64" },
                new int[] { 29388, 29389, 29390 }, _mqamFmt, resourceMgr );
            Add( _mqamFmt );

            _slotFmt.ButtonStyle = OneOfNBranchStyle.Wrap;
            _slotFmt.Param = _dataDictionary[NameStringSharedIden.SlotFormat] as Keysight.SA.Data.IEnumParameter;
            _slotFmt.HelpContext = 29391;
            // Eight slot-format members are paired with eight help contexts. The Wrap style here
            // differs from the Branching style of the other two menus.
            AddOneOfNMembers( typeof( IdenSlotFormat ),
                new string[] { "InRes", "InRand", "InResNew61", "InResNew61_T", "InResE61", "InWiden", "Out", "OutNew61" },
                new int[] { 29392, 29393, 29394, 29395, 29396, 29397, 29398, 29399 }, _slotFmt, resourceMgr );
            Add( _slotFmt );

            _colorCode.ButtonStyle = ActiveFunctionStyle.Active;
            // Color code is a numeric active-function key bound to the shared ColorCode parameter,
            // not a one-of-N menu.
            _colorCode.SelectedDataParameter = _dataDictionary[NameStringSharedIden.ColorCode] as INumericParameter;
            _colorCode.HelpContext = 29400;
            Add( _colorCode );

            _carrierCfg.ButtonStyle = OneOfNBranchStyle.Branching;
            _carrierCfg.Param = _dataDictionary[NameStringSharedIden.CarrierConfig] as Keysight.SA.Data.IEnumParameter;
            _carrierCfg.HelpContext = 29401;
            AddOneOfNMembers( typeof( WidenCarrierConfig ), new string[] { "W25kHz", "W50kHz", 
                "W50kHzOuter", "W75kHz", "W100kHz" },
                new int[] { 29402, 29403, 29404, 29405, 29406 }, _carrierCfg, resourceMgr );
            Add( _carrierCfg );

            // Hooking Paint makes UpdateKey re-evaluate the key enable states on each redraw,
            // which picks up slot-format changes made anywhere else.
            Paint += new PaintEventHandler( OnPaint );
        }

        protected override void OnActiveContext( object sender, System.EventArgs e )
        {
            base.OnActiveContext( sender, e );
            // Enable states are refreshed after the base handling whenever the panel becomes
            // active.
            UpdateKey();
        }

        protected virtual void OnPaint( object sender, PaintEventArgs e )
        {
            UpdateKey();
        }

        /// <summary>
        /// Carrier configuration is enabled only for InWiden and OutWiden. Color code is enabled
        /// only for the four InRes-family formats. Every other format disables both keys.
        /// </summary>
        private void UpdateKey()
        {
            IEnumParameter slotFormatParam = _dataDictionary[NameStringSharedIden.SlotFormat] as IEnumParameter;
            // The enum parameter's Value is cast directly to IdenSlotFormat, and both enable
            // decisions below come from this single read.
            IdenSlotFormat slotFormat = (IdenSlotFormat)slotFormatParam.Value;
            if ( slotFormat == IdenSlotFormat.InWiden ||
                 slotFormat == IdenSlotFormat.OutWiden )
            {
                _carrierCfg.Enabled = true;
            }
            else
            {
                _carrierCfg.Enabled = false;
            }

            if ( slotFormat == IdenSlotFormat.InRes ||
                 slotFormat == IdenSlotFormat.InResNew61 ||
                 slotFormat == IdenSlotFormat.InResNew61_T ||
                 slotFormat == IdenSlotFormat.InResE61 )
            {
                _colorCode.Enabled = true;
            }
            else
            {
                _colorCode.Enabled = false;
            }
        }

        /// <summary>
        /// Each access builds a fresh ResourceManager keyed on ModeSetupPanel's type, so strings
        /// are looked up in that type's resources rather than in resources belonging to this panel.
        /// </summary>
        protected ResourceManager ResourceMgr
        {
            get { return new System.Resources.ResourceManager( typeof( ModeSetupPanel ) ); }
        }


        #region fields not visible in the SAS GUI Designer
        private IOneOfNMenuSoftKeyInfo _mqamFmt;
        private IOneOfNMenuSoftKeyInfo _slotFmt;
        private IActiveFunctionSoftKeyInfo _colorCode;
        private IOneOfNMenuSoftKeyInfo _carrierCfg;
        #endregion
    }
}
