using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Measurements.VSA.Display;

namespace Agilent.SA.Measurements.MotoTalk
{
    /// <summary>This measurement is not part of this build; the mode looks it up by name only.</summary>
    public class DemodMotoTalkMeasurement
    {
        public const string MeasName = "MTALK";
    }

    public class DemodMotoTalkMeasViewContainer : VsaMeasViewContainer
    {
        public DemodMotoTalkMeasViewContainer(IMeasurement theMeas, IApplicationView parentView) : base(theMeas, parentView)
        {
        }
    }
}
