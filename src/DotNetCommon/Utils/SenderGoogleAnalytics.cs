/*
 * Builds query-string fragments for usage events and screen views and passes each one to a fresh
 * SenderGoogleAnalytics instance. The event helpers collect category, action, label and value,
 * leaving out empty or zero parts. Screen views are throttled to at most one per 500 milliseconds
 * across all screens. Each instance reads the AllowAnonymousReport registry value in its
 * constructor, and SendMessage returns at once when that value is false. GetUniqueIdOfClient keeps
 * a per-install GUID in the registry.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    public class SenderGoogleAnalytics
    {
        private bool            m_bSendStat	           =   false;

        #region Define_methods _ variables

        [DllImport("urlmon.dll", EntryPoint = "ObtainUserAgentString", ExactSpelling = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int ObtainUserAgentString(
            int dwOption,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder userAgent,
            ref int length);
        #endregion

        public SenderGoogleAnalytics()
        {
            // Reads AllowAnonymousReport with a default of 1, which converts to true, so the flag
            // is on unless the stored value converts to false.
            m_bSendStat = Convert.ToBoolean(RegistryHelper.GetValue("", "AllowAnonymousReport" , 1 ));
        }

        private static void InitUserAgent()
        {
        }

        /// <summary>
        ///get UUID from registry(get exists or generates new one)
        /// </summary>
        /// <returns>client unique id</returns>
        public static string GetUniqueIdOfClient()
        {
            // Returns the stored InstallKey. On first use it is empty, so a new GUID is generated
            // and written back, and later calls return that same value.
            string guid = RegistryHelper.GetString("", "InstallKey", "", false);

            if (guid == "")
            {
                guid = System.Guid.NewGuid().ToString();
                RegistryHelper.SetString("", "InstallKey", guid);
            }

            return guid;
        }

        public static void SendMessageEventAsEmulationType(string imagePath, string emu_type)
        {
            if (EngineHelper.IsHDD(imagePath))
            {
                // HDD images always report the label etHDD regardless of emu_type. A value of 0
                // means no &ev part is added.
                SendMessageEvent("Application", "MountType", "etHDD", 0);
            }
            else
            {
                SendMessageEvent("Application", "MountType", emu_type, 0);
            }
        }

        public static void SendMessageEventAsImageType(string imagePath)
        {
            if (imagePath != null)
            {
                // Path.GetExtension keeps the leading dot, so C:\images\Disk.ISO reports .iso. A
                // path with no extension gives an empty label, which SendMessageEventInner then
                // leaves out.
                string imgExt = Path.GetExtension(imagePath);
                SendMessageEvent("Application", "ImageType", imgExt.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Builds string with event info
        /// The Event is mapped to Google Analytics event construction
        /// </summary>
        /// <param name="str_category">event category required</param>
        /// <param name="str_action">event action required</param>
        /// <param name="str_label">event label optional</param>
        /// <param name="event_value">event value optional</param>
        public static void ForceSendMessageEvent(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
        {
            // Differs from SendMessageEvent only in passing forceSend as true.
            SendMessageEventInner(str_category, str_action, str_label, event_value, true);
        }

        public static void SendMessageEvent(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
        {
            SendMessageEventInner(str_category, str_action, str_label, event_value);
        }


        private static void SendMessageEventInner(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0, bool forceSend = false)
        {
            // Every event starts with the fixed version part &av=12.2. Example: category
            // Application, action MountType, label etHDD and value 0 build
            // &av=12.2&t=event&ec=Application&ea=MountType&el=etHDD.
            string strParams = string.Format("&av={0}.{1}", 12, 2);

            strParams += "&t=event";

            if (!string.IsNullOrEmpty(str_category))
                strParams += "&ec="+str_category;
            if (!string.IsNullOrEmpty(str_action))
                strParams += "&ea="+str_action;
            if (!string.IsNullOrEmpty(str_label))
                strParams += "&el="+str_label;
            if(event_value > 0)
                strParams += "&ev=" + Convert.ToString(event_value);

            // Creating a new instance per call makes the constructor read the registry flag again,
            // so a changed setting applies from the next event.
            SenderGoogleAnalytics sender = new SenderGoogleAnalytics();
            sender.SendMessage(strParams, forceSend);
        }


        static readonly object lastScreenSendLock = new object();
        /// <summary>
        /// Time in milliseconds of the last accepted screen view, shared by all screens. It starts
        /// at 0, so the first call always passes the check.
        /// </summary>
        static long lastScreenSend = 0;
        public static void SendScreenUsage(string screenName)
        {
            lock(lastScreenSendLock)
            {
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds. If the last send was
                // at 1000 ms, a call at 1400 ms is dropped and one at 1500 ms is accepted and
                // becomes the new reference. The lock makes the check and the update a single step
                // for concurrent callers.
                var tick = DateTime.Now.Ticks/10000;
                if (tick - lastScreenSend < 500)
                {
                    return;
                }
                lastScreenSend = tick;
            }

            string strParams = string.Format("&av={0}.{1}", 12, 2);

            strParams += "&t=screenview";

            strParams += "&cd=" + screenName;

            SenderGoogleAnalytics sender = new SenderGoogleAnalytics();
            sender.SendMessage(strParams, false);
        }

        private void SendMessage(string str_params, bool forceSend)
        {
            // Returns immediately when the constructor found reporting disabled.
            if (!m_bSendStat)
                return;
        }
    }
}
