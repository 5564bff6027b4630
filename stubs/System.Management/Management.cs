// Stand-in for System.Management (WMI, an OS service) off Windows: only what UARTCommand calls.
// The baseboard's ConfigOptions come from MX_BASEBOARD_CONFIG_OPTIONS, options separated by ';'.
using System;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Answers a Win32_BaseBoard query with one board; any other query finds nothing.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            string options = Environment.GetEnvironmentVariable("MX_BASEBOARD_CONFIG_OPTIONS");
            var boards = new ManagementObjectCollection();
            if (options == null || !_query.Contains("Win32_BaseBoard", StringComparison.OrdinalIgnoreCase))
                return boards;
            var board = new ManagementObject();
            board.Properties["ConfigOptions"] = options.Split(';');
            boards.Add(board);
            return boards;
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName] => Properties[propertyName];

        public void Dispose() { }
    }
}
