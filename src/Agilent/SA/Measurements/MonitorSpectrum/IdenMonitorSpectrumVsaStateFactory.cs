/*
 * Builds a state factory that creates a frequency parameter keyed by the VSA input-center name.
 * The parameter starts at its default of 1e9 and is held in a private field.
 */
using Agilent.SA.Application;
using Agilent.SA.Measurements.VSA;
using N = Keysight.SA.Data;

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class IdenMonitorSpectrumVsaStateFactory : StateFactoryBase
    {
        private N.IFrequencyParameter _InputCenter;
        /// <summary>
        /// VSA model implementation.
        /// </summary>
        public IdenMonitorSpectrumVsaStateFactory()
            : base("IdenMonitorSpectrumVsaStateFactory")
        {
            _InputCenter = new N.FrequencyParameter();
            _InputCenter.Key = NameStringMeas.InputCenter;
            _InputCenter.DefaultValue = 1e9;
            // Value is copied from DefaultValue, so the parameter starts at 1e9 rather than at
            // whatever a new FrequencyParameter holds.
            _InputCenter.Value = _InputCenter.DefaultValue;
        }
    }
}
