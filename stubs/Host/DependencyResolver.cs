// Stand-in for the host program's dependency resolver: when a parameter changes, the infos that
// depend on it adjust their own parameters, superiors first.
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.SA.Data;

namespace Common.DR
{
    /// <summary>
    /// A node for one target parameter. It sits below the infos whose types are its superiors, and
    /// below the targets whose keys it depends on.
    /// </summary>
    public class DataObjDepInfo
    {
        protected IParameter _externalObj;
        protected IDataDictionary _data;
        protected DependencyResolver _dependencyResolver;
        protected string _name;
        internal readonly Type[] Superiors;
        internal readonly string[] DependsOn;

        public DataObjDepInfo(IParameter target, IDataDictionary data, Type[] superiors)
        {
            _externalObj = target;
            _data = data;
            Superiors = superiors ?? new Type[0];
            DependsOn = new string[0];
        }

        public DataObjDepInfo(IParameter target, IDataDictionary data) : this(target, data, (Type[])null)
        {
        }

        public DataObjDepInfo(IParameter target, IDataDictionary data, string[] dependsOnKeys, string name)
            : this(target, data, (Type[])null)
        {
            DependsOn = dependsOnKeys;
            _name = name;
        }

        internal IParameter Target
        {
            get { return _externalObj; }
        }

        internal DependencyResolver Resolver
        {
            set { _dependencyResolver = value; }
        }

        public virtual void Adjust()
        {
        }

        public virtual void FirstChange()
        {
        }

        /// <summary>True when this info sits directly below <paramref name="other"/>.</summary>
        internal bool IsBelow(DataObjDepInfo other)
        {
            return Superiors.Any(t => t.IsInstanceOfType(other))
                || (other.Target != null && DependsOn.Contains(other.Target.Key));
        }
    }

    /// <summary>A node that only marks its parameter as a superior of the infos keyed on it.</summary>
    public class PureSuperiorDepInfo : DataObjDepInfo
    {
        public PureSuperiorDepInfo(IDataDictionary data, IParameter param) : base(param, data)
        {
        }
    }

    public class DependencyResolver
    {
        private readonly List<DataObjDepInfo> _infos = new List<DataObjDepInfo>();
        private bool _resolving;

        /// <summary>The info whose change started the running resolution; null otherwise.</summary>
        public DataObjDepInfo Instigator { get; private set; }

        public void Add(DataObjDepInfo info)
        {
            info.Resolver = this;
            _infos.Add(info);
            if (info.Target != null)
                info.Target.ValueChanged += delegate { OnTargetChanged(info); };
        }

        private void OnTargetChanged(DataObjDepInfo changed)
        {
            if (_resolving)
                return;
            _resolving = true;
            try
            {
                changed.FirstChange();
                Instigator = changed;
                List<DataObjDepInfo> below = new List<DataObjDepInfo>();
                CollectBelow(changed, below);
                foreach (DataObjDepInfo info in InOrder(below))
                    info.Adjust();
            }
            finally
            {
                Instigator = null;
                _resolving = false;
            }
        }

        /// <summary>Adjusts every info in order, with no instigator; changes made start none.</summary>
        public void ResolveAll()
        {
            Suspend(delegate
            {
                foreach (DataObjDepInfo info in InOrder(_infos))
                    info.Adjust();
            });
        }

        /// <summary>Runs <paramref name="action"/> with resolutions turned off.</summary>
        public void Suspend(Action action)
        {
            bool was = _resolving;
            _resolving = true;
            try
            {
                action();
            }
            finally
            {
                _resolving = was;
            }
        }

        private void CollectBelow(DataObjDepInfo info, List<DataObjDepInfo> found)
        {
            foreach (DataObjDepInfo other in _infos)
            {
                if (other != info && !found.Contains(other) && other.IsBelow(info))
                {
                    found.Add(other);
                    CollectBelow(other, found);
                }
            }
        }

        /// <summary>The given infos with each one's superiors among them placed before it.</summary>
        private List<DataObjDepInfo> InOrder(List<DataObjDepInfo> infos)
        {
            List<DataObjDepInfo> ordered = new List<DataObjDepInfo>();
            foreach (DataObjDepInfo info in _infos.Where(infos.Contains))
                Place(info, infos, ordered);
            return ordered;
        }

        private void Place(DataObjDepInfo info, List<DataObjDepInfo> infos, List<DataObjDepInfo> ordered)
        {
            if (ordered.Contains(info))
                return;
            foreach (DataObjDepInfo superior in infos)
            {
                if (superior != info && info.IsBelow(superior))
                    Place(superior, infos, ordered);
            }
            ordered.Add(info);
        }
    }
}
