// Stand-in for the host program's SCPI parser: commands by header, each running an action.
using System;
using System.Collections.Generic;
using Keysight.SA.Data;

namespace Keysight.Ccl.Api.UI.Scpi
{
    public class ScpiException : Exception
    {
        public ScpiException(string message) : base(message)
        {
        }
    }

    public static class ScpiStrings
    {
        public const string SensPowRfPcen = ":SENSe:POWer:RF:PCENter";
    }

    public class ScpiTree
    {
        private readonly Dictionary<string, Action> _commands =
            new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

        public void Add(string header, Action action)
        {
            _commands[header] = action;
        }

        /// <summary>Runs one typed line; an unknown header throws a ScpiException.</summary>
        public void Execute(string line)
        {
            Action action;
            if (!_commands.TryGetValue(line.Trim(), out action))
                throw new ScpiException("-113,\"Undefined header\"");
            action();
        }
    }

    /// <summary>Commands a mode adds for its immediate actions.</summary>
    public class ScpiExtender
    {
        private readonly Dictionary<string, ImmediateAction> _actions = new Dictionary<string, ImmediateAction>();

        public void SetImmediateActionCommand(ImmediateAction action, string header)
        {
            _actions[header] = action;
        }

        internal void AddTo(ScpiTree tree)
        {
            foreach (KeyValuePair<string, ImmediateAction> entry in _actions)
                tree.Add(entry.Key, entry.Value.Execute);
        }
    }
}
