// Stand-in for the settings store (ISettings) of the native imaging engine engine.dll, for tests.
// Values live in memory, keyed by namespace and name.
using System.Collections.Generic;

namespace DotNetCommon.Tests.Stubs
{
    public sealed class SettingsStandIn
    {
        private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

        /// <summary>
        /// This store as the engine's ISettings interface.
        /// </summary>
        public object AsEngineSettings() => EngineStandIn.As("ISettings", this);

        public int GetInt(string bsName, string bsNamespace, int nDefault) =>
            _values.TryGetValue(bsNamespace + "\\" + bsName, out var value) ? value : nDefault;

        public void SetInt(string bsName, string bsNamespace, int nValue) => _values[bsNamespace + "\\" + bsName] = nValue;
    }
}
