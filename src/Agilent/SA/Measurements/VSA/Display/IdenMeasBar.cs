/*
 * Gives the iDEN vector measurement a bar that adds nothing to VsaMeasBar: the constructor hands
 * every argument to the base.
 */
using Agilent.SA.Utils;

namespace Agilent.SA.Measurements.VSA.Display
{
    /// <summary>The iDEN vector measurement's bar.</summary>
    public class IdenMeasBar : VsaMeasBar
    {
        public IdenMeasBar(EventConnectionManager eventConnectionManager, bool showAverage, bool showTrigger, bool showRadio)
            : base(eventConnectionManager, showAverage, showTrigger, showRadio)
        {
        }
    }
}
