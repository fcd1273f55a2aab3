// Stand-in for the host program's licence service. It always refuses: every licence it gives is
// inactive, carries no property, and never changes.
using System;
using System.Collections.Generic;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    public interface ILogicalLicenseInfo
    {
        bool State { get; }
        object Property { get; }
        event EventHandler StateChanged;
    }

    public interface ILogicalLicenseProperty<T>
    {
        T Value { get; }
    }

    public interface ILogicalLicenseHandler
    {
        ILogicalLicenseInfo GetLicenseInfo(string name);
    }

    public class LogicalLicenseChangedEventArgs : EventArgs
    {
        public LogicalLicenseChangedEventArgs(ILogicalLicenseInfo info)
        {
            Info = info;
        }

        public ILogicalLicenseInfo Info { get; private set; }
    }
}

namespace Agilent.SA.LicenseHandlerInterfaces
{
    public static class LicenseHandlerHelper
    {
        private static readonly RefusingLicenseHandler Handler = new RefusingLicenseHandler();

        public static ILogicalLicenseHandler GetLicenseHandler()
        {
            return Handler;
        }
    }

    internal class RefusingLicenseHandler : ILogicalLicenseHandler
    {
        private readonly Dictionary<string, RefusedLicense> _infos = new Dictionary<string, RefusedLicense>();

        public ILogicalLicenseInfo GetLicenseInfo(string name)
        {
            RefusedLicense info;
            if (!_infos.TryGetValue(name, out info))
                _infos[name] = info = new RefusedLicense();
            return info;
        }
    }

    internal class RefusedLicense : ILogicalLicenseInfo
    {
        public bool State
        {
            get { return false; }
        }

        public object Property
        {
            get { return null; }
        }

#pragma warning disable 67 // a refused licence never changes
        public event EventHandler StateChanged;
#pragma warning restore 67
    }
}
