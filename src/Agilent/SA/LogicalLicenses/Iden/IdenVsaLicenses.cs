namespace Agilent.SA.LogicalLicenses.Iden
{
    public enum IdenVsaLicenseLevel { None, Basic }

    /// <summary>What an iDEN licence grants: its level, hardware and iDEN use, traces and playback.</summary>
    public class IdenVsaLicenses
    {
        public IdenVsaLicenseLevel Level { get; private set; }
        public bool IsHardware { get; private set; }
        public bool IsIden { get; private set; }
        public int NumTraces { get; private set; }
        public bool IsPlayback { get; private set; }

        /// <summary>A licence that grants nothing.</summary>
        public static IdenVsaLicenses Empty()
        {
            return new IdenVsaLicenses();
        }
    }
}
