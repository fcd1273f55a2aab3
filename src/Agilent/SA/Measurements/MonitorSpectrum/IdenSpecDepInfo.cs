/*
 * Dependency nodes for the iDEN monitor spectrum's span, VSA input center and center frequency,
 * each wrapping one frequency parameter from the measurement's data dictionary. The span and
 * center-frequency nodes name the slot-format and WiDEN carrier nodes as superiors. The span is
 * always recomputed from the data through IdenHelper. The center frequency either follows the VSA
 * input center or is computed from the data and copied back to it, depending on which node
 * instigated the resolution.
 */
using System;
using System.Windows.Forms;

// SA Specific 
using Agilent.SA.Application;
using Agilent.SA.Utils;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;

using Common.DR;
using N = Keysight.SA.Data;

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    #region IdenSpecSpanDepInfo

    internal class IdenSpecSpanDepInfo : DataObjDepInfo
    {
        /// <summary>
        /// Superior node types passed to the base constructor: slot format and WiDEN carrier
        /// configuration.
        /// </summary>
        private static Type[] m_superiors =
        {                                                  
			typeof (IdenSlotFmtDepInfo),
			typeof (WidenCarrierDepInfo),
		};

        private IdenMonitorSpectrum _meas;
        N.IEnumParameter _slotFmt;
        N.IEnumParameter _carrConf;
        N.IFrequencyParameter _span;

        /// <summary>
        /// The explicit cast throws if the "Span" entry is not a frequency parameter.
        /// </summary>
        public IdenSpecSpanDepInfo(IdenMonitorSpectrum meas)
            : base((N.IFrequencyParameter) meas.DataDictionary["Span"], meas.DataDictionary, m_superiors)
        {
            _meas = meas;
            _slotFmt = _data[NameStringSharedIden.SlotFormat] as N.IEnumParameter;
            _carrConf = _data[NameStringSharedIden.CarrierConfig] as N.IEnumParameter;
            _span = _data["Span"] as N.IFrequencyParameter;
        }

        public override void Adjust()
        {
            base.Adjust();
            // The SPAN is calculated according to the Slot Format and Carrier Configuration
            _span.Value = IdenHelper.GetSpan(_data);
        }
    }

    #endregion

    #region IdenMonitorSpecVsaCenterFreqDepInfo

    /// <summary>
    /// Has no superiors and no Adjust override. Its type is listed as a superior of the
    /// center-frequency node and is compared against the instigator there.
    /// </summary>
    internal class IdenMonitorSpecVsaCenterFreqDepInfo : DataObjDepInfo
    {
        private IdenMonitorSpectrum _meas;

        public IdenMonitorSpecVsaCenterFreqDepInfo(IdenMonitorSpectrum meas)
            : base((N.IFrequencyParameter) meas.DataDictionary[NameStringMeas.InputCenter], meas.DataDictionary)
        {
            _meas = meas;
        }
    }

    #endregion

    #region IdenSpecCenterFreqDepInfo

    internal class IdenSpecCenterFreqDepInfo : DataObjDepInfo
    {
        /// <summary>
        /// Same superiors as the span, plus the VSA input-center node, so an input-center change is
        /// routed here.
        /// </summary>
        private static Type[] m_superiors =
        {                                                  
			typeof (IdenSlotFmtDepInfo),
			typeof (WidenCarrierDepInfo),
			typeof (IdenMonitorSpecVsaCenterFreqDepInfo),
		};

        private IdenMonitorSpectrum _meas;
        N.IEnumParameter _slotFmt;
        N.IEnumParameter _carrConf;
        N.IFrequencyParameter _cf;
        N.IFrequencyParameter _vsaCf;


        public IdenSpecCenterFreqDepInfo(IdenMonitorSpectrum meas)
            :
                base((N.IFrequencyParameter) meas.DataDictionary["Center Frequency"], meas.DataDictionary, m_superiors)
        {
            _meas = meas;
            _slotFmt = _data[NameStringSharedIden.SlotFormat] as N.IEnumParameter;
            _carrConf = _data[NameStringSharedIden.CarrierConfig] as N.IEnumParameter;
            _cf = _data["Center Frequency"] as N.IFrequencyParameter;
            _vsaCf = _data[NameStringMeas.InputCenter] as N.IFrequencyParameter;
        }

        /// <summary>
        /// Three cases. If the VSA input-center node instigated, the center frequency copies the
        /// input center. If any other node instigated, the center frequency is computed from the
        /// data and then written to the input center. With no instigator, the center frequency
        /// follows the input center. The type test is an exact match, so a subclass of the VSA node
        /// falls into the computed branch.
        /// </summary>
        public override void Adjust()
        {
            base.Adjust();
            if (_dependencyResolver.Instigator != null)
            {

                if (_dependencyResolver.Instigator.GetType().Equals(typeof(IdenMonitorSpecVsaCenterFreqDepInfo)))
                {
                    _cf.Value = _vsaCf.Value;
                }
                else
                {
                    _cf.Value = IdenHelper.GetCenterFrequency(_data);

                    _vsaCf.Value = _cf.Value;
                }
            }
            else
            {
                _cf.Value = _vsaCf.Value;
            }
        }

        public override void FirstChange()
        {
            base.FirstChange();
            // Runs after base.FirstChange and aligns the VSA input center with the current center
            // frequency.
            _vsaCf.Value = _cf.Value;
        }

    }

    #endregion
}
