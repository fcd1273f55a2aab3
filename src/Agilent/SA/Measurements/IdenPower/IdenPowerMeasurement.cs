using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Measurements.VSA.Display;

namespace Agilent.SA.Measurements.IdenPower
{
    /// <summary>This measurement is not part of this build; the mode looks it up by name only.</summary>
    public class IdenPowerMeasurement
    {
        public const string MeasName = "IPOW";
    }

    public class IdenPowerMeasViewContainer : VsaMeasViewContainer
    {
        public IdenPowerMeasViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
        }
    }
}
