/*
 * Exposes the native vallemex library to managed code. Each extern declaration has a public static
 * wrapper of matching name that forwards its arguments and returns the native result unchanged.
 * GetVersion and PollEvent are the exceptions: they turn returned pointers into a string or an
 * event object. Arrays marked [In] are passed to native code only, and changes made there are not
 * copied back.
 */
#region

using System;
using System.Runtime.InteropServices;
using Result = King.Sdk.Result;

#endregion

namespace King.Sdk
{
    public static class ValleMex
    {
        /// <summary>
        /// Name resolved by the platform's native library loader for every DllImport below.
        /// </summary>
        private const string libraryName = "vallemex";

        [DllImport(libraryName)]
        private static extern Result ksdk_analytics_track_custom(string method, string parameters);

        [DllImport(libraryName)]
        private static extern Result ksdk_analytics_track_event(long eventId, string parameters);

        /// <summary>
        /// By default a bool parameter is marshalled as a four-byte value.
        /// </summary>
        [DllImport(libraryName)]
        private static extern Result ksdk_graph_set_auto_connect_retries(bool enabled);

        [DllImport(libraryName)]
        private static extern int ksdk_graph_connect([In] SocialNetwork socialNetwork);

        [DllImport(libraryName)]
        private static extern bool ksdk_graph_disconnect();

        [DllImport(libraryName)]
        private static extern ConnectionStatus ksdk_graph_get_connection_status();

        [DllImport(libraryName)]
        private static extern int ksdk_graph_get_sign_in_source();

        [DllImport(libraryName)]
        private static extern int ksdk_json_rpc_invoke(string method, string parameters);

        [DllImport(libraryName)]
        private static extern IntPtr ksdk_get_version();

        [DllImport(libraryName)]
        private static extern Result ksdk_init([In] InitParameter[] initData, uint size);

        [DllImport(libraryName)]
        private static extern Result ksdk_destroy();

        [DllImport(libraryName)]
        private static extern void ksdk_on_app_start();

        [DllImport(libraryName)]
        private static extern void ksdk_on_app_pause();

        [DllImport(libraryName)]
        private static extern void ksdk_on_app_resume();

        [DllImport(libraryName)]
        private static extern void ksdk_on_app_terminate();

        [DllImport(libraryName)]
        private static extern Result ksdk_on_app_invoked(string url, [In] KeyValuePair[] extras,
            uint extrasSize);

        [DllImport(libraryName)]
        private static extern void ksdk_update();

        [DllImport(libraryName)]
        private static extern IntPtr ksdk_poll_event();

        public static Result AnalyticsTrackCustom(string method, string parameters)
        {
            return ksdk_analytics_track_custom(method, parameters);
        }

        public static Result AnalyticsTrackEvent(long eventId, string parameters)
        {
            return ksdk_analytics_track_event(eventId, parameters);
        }

        public static Result GraphSetAutoConnectRetries(bool enabled)
        {
            return ksdk_graph_set_auto_connect_retries(enabled);
        }

        public static int GraphConnect(SocialNetwork socialNetwork)
        {
            return ksdk_graph_connect(socialNetwork);
        }

        public static bool GraphDisconnect()
        {
            return ksdk_graph_disconnect();
        }

        public static ConnectionStatus GraphGetConnectionStatus()
        {
            return ksdk_graph_get_connection_status();
        }

        public static int GraphGetSignInSource()
        {
            return ksdk_graph_get_sign_in_source();
        }

        public static int JsonRpcInvoke(string method, string parameters)
        {
            return ksdk_json_rpc_invoke(method, parameters);
        }

        /// <summary>
        /// Returns null when the native call gives a zero pointer, through AsString.
        /// </summary>
        public static string GetVersion()
        {
            IntPtr ptr = ksdk_get_version();
            return ptr.AsString();
        }

        /// <summary>
        /// size is forwarded as given rather than taken from initData.Length, so the caller must
        /// pass the matching element count.
        /// </summary>
        public static Result Init(InitParameter[] initData, uint size)
        {
            return ksdk_init(initData, size);
        }

        public static Result Destroy()
        {
            return ksdk_destroy();
        }

        public static void OnAppStart()
        {
            ksdk_on_app_start();
        }

        public static void OnAppPause()
        {
            ksdk_on_app_pause();
        }

        public static void OnAppResume()
        {
            ksdk_on_app_resume();
        }

        public static void OnAppTerminate()
        {
            ksdk_on_app_terminate();
        }

        /// <summary>
        /// extrasSize, like the count passed to Init, is forwarded unchanged rather than derived
        /// from extras.Length.
        /// </summary>
        public static Result OnAppInvoked(string url, KeyValuePair[] extras, uint extrasSize)
        {
            return ksdk_on_app_invoked(url, extras, extrasSize);
        }

        public static void Update()
        {
            ksdk_update();
        }

        /// <summary>
        /// A zero pointer from the native side yields null. Otherwise the first four bytes hold the
        /// event type and Data points just past them, so an event at address 4096 gets Data 4100.
        /// The payload is left raw for the caller to interpret according to Type.
        /// </summary>
        public static ValleMexEvent PollEvent()
        {
            IntPtr data = ksdk_poll_event();

            if (data == IntPtr.Zero)
            {
                return null;
            }

            return new ValleMexEvent
                {
                    Type = (EventType) Marshal.ReadInt32(data),
                    Data = new IntPtr(data.ToInt64() + sizeof(int))
                };
        }
    }

    /// <summary>
    /// Plain holder for one polled event: its type code and a pointer to the payload that follows
    /// it in native memory.
    /// </summary>
    public class ValleMexEvent
    {
        public EventType Type;
        public IntPtr Data;
    }
}
