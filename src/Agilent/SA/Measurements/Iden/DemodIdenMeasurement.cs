using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Measurements.VSA.Display;

namespace Agilent.SA.Measurements.Iden
{
    /// <summary>This measurement is not part of this build; the mode looks it up by name only.</summary>
    public class DemodIdenMeasurement
    {
        public const string MeasName = "IDEN";
    }

    public class DemodIdenMeasViewContainer : VsaMeasViewContainer
    {
        public DemodIdenMeasViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
        }
    }
}
