// Stand-in for the native imaging engine engine.dll, for tests. It answers the supported-format
// lists from the entries a test hands in and tells split rar volumes from the files on disk; it
// answers no licence request. The engine's interfaces are embedded interop types of
// DotNetCommon, which other assemblies cannot name, so the stand-in is reached through proxies
// that pass each call to the method of the same name here; any other call is not supported.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DotNetCommon.Utils;

namespace DotNetCommon.Tests.Stubs
{
    public sealed class EngineStandIn
    {
        private readonly object _images;
        private readonly object _audio;

        /// <summary>
        /// Each entry is "mask|description", for example "*.mds;*.mdf|Media Descriptor".
        /// </summary>
        public EngineStandIn(string[] images, string[] audio = null)
        {
            _images = As("ISupportedImages", new FormatList(images, "ISupportedImage"));
            _audio = As("ISupportedAudioFiles", new FormatList(audio ?? new string[0], "ISupportedAudio"));
        }

        /// <summary>
        /// Hands this engine to EngineHelper's private static field, which GetDTEngine fills in the
        /// program.
        /// </summary>
        public void Install()
        {
            typeof(EngineHelper).GetField("_daemonEngine", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, As("IDaemonProEngine", this));
        }

        /// <summary>
        /// A proxy of the named EngineLib interface whose calls go to target.
        /// </summary>
        public static object As(string engineInterface, object target)
        {
            var type = typeof(EngineHelper).Assembly.GetType("EngineLib." + engineInterface, true);
            return new Forwarder(type, target).GetTransparentProxy();
        }

        public object GetSupportedImages() => _images;
        public object GetSupportedAudio() => _audio;

        /// <summary>
        /// 1 for a rar with an old-style "name.r00" volume beside it.
        /// </summary>
        public int IsSplitImage(string bsFileName)
        {
            if (!File.Exists(bsFileName) || !bsFileName.EndsWith(".rar", StringComparison.OrdinalIgnoreCase))
                return 0;
            return File.Exists(bsFileName.Substring(0, bsFileName.Length - 3) + "r00") ? 1 : 0;
        }

        private sealed class FormatList
        {
            private readonly object[] _items;
            public FormatList(string[] entries, string itemInterface) =>
                _items = entries.Select(e => As(itemInterface, new Format(e.Split('|')))).ToArray();
            public int GetCount() => _items.Length;
            public object GetItem(int index) => _items[index];
        }

        private sealed class Format
        {
            private readonly string[] _parts;
            public Format(string[] parts) => _parts = parts;
            public string GetMask() => _parts[0];
            public string GetDescription() => _parts[1];
        }

        private sealed class Forwarder : RealProxy
        {
            private readonly object _target;
            public Forwarder(Type type, object target) : base(type) => _target = target;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = _target.GetType().GetMethod(call.MethodName);
                if (method == null)
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                var args = call.Args;
                try
                {
                    var result = method.Invoke(_target, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }
    }
}
