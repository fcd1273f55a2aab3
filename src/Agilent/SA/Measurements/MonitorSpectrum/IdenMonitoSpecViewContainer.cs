/*
 * Gives the iDEN monitor spectrum view an iDEN-specific measurement bar in place of the base one.
 * The bar is added to the container's controls and then has its value-changed events connected
 * through the container's event connection manager.
 */
using Agilent.SA.Application.Controls;
using Agilent.SA.Application;
using Agilent.SA.Measurements.VSA;

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class IdenMonitoSpecViewContainer : MonitorSpecViewContainer
    {
        public IdenMonitoSpecViewContainer(IMeasurement theMeas, IApplicationView parentView)
            : base(theMeas, parentView)
        {
        }

        protected override void CreateMeasurementBar()
        {
            // The "as" cast passes null to the bar if the measurement is not an
            // IdenMonitorSpectrum.
            m_measBar = new IdenSpecMeasBar(Measurement as IdenMonitorSpectrum);
            // add the controls for this measurement's view container
            this.Controls.Add(m_measBar);

            // connect the meas bar stuff.
            m_measBar.InitializeValueChangedEvents(EventConnectionManager);
        }
    }
}
