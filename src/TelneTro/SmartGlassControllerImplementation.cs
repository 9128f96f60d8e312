/*
 * Connects the app's SmartGlass controller API to native code linked into the app, turning managed
 * calls into P/Invoke calls and native callbacks back into managed delegates. NativeStartup must
 * run first: it gives the native side one static entry point per event kind and sets the flag that
 * VerifyInitialization checks in many other calls. Public methods store the caller's delegate in
 * an instance field, then start the native action. The static callbacks reach that field through
 * the lazily created singleton and pass the result on through Invoker. _lastConnectedConsole keeps
 * the last target so ReconnectConnection can reconnect without arguments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;
using System.Text;
using SimpleJSON;
using BrimeVo;

namespace TelneTro
{
    /// <summary>
    /// Implements the abstract controller for a native backend. Managed callbacks are held per
    /// instance, but native code only calls static methods, so every static callback reads its
    /// target field through getInstanceImplementation().
    /// </summary>
    class SmartGlassControllerImplementation : SmartGlassController
    {

        /// <summary>
        /// "__Internal" makes every import below bind to symbols linked into the app binary itself
        /// rather than to a separately loaded library. This one returns the native free byte count
        /// unchanged.
        /// </summary>
        [DllImport("__Internal")]
        private static extern long UnityBridge_Native_DeviceFreeBytes();

        /// <summary>
        /// Each text argument is paired with its byte length, so the native side gets UTF-16 bytes
        /// with an explicit size rather than a terminated string. The delegate arguments are the
        /// static entry points that the native layer calls back for each event kind.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_Startup(uint xboxTitleId,
                                                                        string smartGlassAppKey,
                                                                        string smartGlassAppConfig,
                                                                        InternalLoginStateChangedCallbackDelegate loginStateChangedCallback,
                                                                        InternalDiscoveredConsolesCallbackDelegate discoveredConsolesCallback,
                                                                        InternalConnectionStateChangedCallbackDelegate connectionStateChangedCallback,
                                                                        InternalNetworkConnectionStateChangedCallbackDelegate networkConnectionStateChangedCallback,
                                                                        InternalTitleLocationUpdateCallbackDelegate titleLocationUpdateCallback,
                                                                        InternalTitleChannelEstablishedCallbackDelegate titleChannelEstablishedCallback,
                                                                        InternalTitleConnectionUpdateCallbackDelegate titleConnectionUpdateCallback,
                                                                        InternalMessageReceivedCallbackDelegate messageReceivedCallback,
                                                                        SetLogLevelWithIntDelegate setLogLevelCallback,
                                                                        byte[] doneButtonStrBytes,
                                                                        int doneButtonStrBytesLen,
                                                                        byte[] cancelButtonStrBytes,
                                                                        int cancelButtonStrBytesLen);

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_Shutdown();

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_DisconnectConnection();

        /// <summary>
        /// loginAction carries the integer value of a LoginAction member, cast in NativeLogin.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_DoLoginAction(int loginAction,
                                                                               string sandboxId,
                                                                               string loginUrl,
                                                                               string completedLoginPath,
                                                                              string logoutUrl,
                                                                              string completedLogoutPath);

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_CancelLoginAction();

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_DiscoverConsoles();

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_CheckNetworkConnection();

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_ConnectByAddress(string address);

        /// <summary>
        /// LogLevel crosses the boundary as its underlying integer value.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_Log(LogLevel level, string logStr);

        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_GetVersion(InternalNativeVersionFoundCallbackDelegate versionFoundCallback);

        /// <summary>
        /// Four strings arrive as UTF-16 byte arrays with their byte counts; type is the integer
        /// value of a TextFieldType member.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void UnityBridge_NativeSmartGlass_TextField(byte[] doneButtonStrBytes,
                                                                           int doneButtonStrBytesLen,
                                                                           byte[] cancelButtonStrBytes,
                                                                           int cancelButtonStrBytesLen,
                                                                           byte[] currentTextStrBytes,
                                                                           int currentTextStrBytesLen,
                                                                           byte[] defaultTextStrBytes,
                                                                           int defaultTextStrBytesLen,
                                                                           int type,
                                                                           InternalTextFieldCallbackDelegate textFieldCallback);

        /// <summary>
        /// Target for ReconnectConnection. Set by NativeConnectByAddress and cleared by
        /// NativeShutdown, ClearReconnection, and NativeDisconnectConnection(false).
        /// </summary>
        SmartGlassConsole _lastConnectedConsole;

        public SmartGlassControllerImplementation() { }

        /// <summary>
        /// Created on first use by getInstanceImplementation; all static native callbacks read
        /// their managed callbacks from this object.
        /// </summary>
        static SmartGlassControllerImplementation sSmartGlassController;

        /// <summary>
        /// Managed callbacks registered by the public methods. The login and discovery callbacks
        /// are cleared once delivered. The rest stay registered until the same method replaces
        /// them, so every later native event of that kind reaches them.
        /// </summary>
        private LoginStateChangedCallbackDelegate _loginStateChangedCallback;
        private DiscoveredConsolesCallbackDelegate _discoveredConsolesCallback;
        private NetworkConnectionStateChangedCallbackDelegate _networkConnectionStateCallback;
        private ConnectionStateChangedCallbackDelegate _connectionStateCallback;
        private TitleLocationUpdateCallbackDelegate _titleLocationUpdateCallback;
        private TitleChannelEstablishedCallbackDelegate _channelCallback;
        private TitleConnectionUpdateCallbackDelegate _titleConnectionCallback;
        private MessageReceivedCallbackDelegate _messageReceivedCallback;
        private TextFieldCallbackDelegate _textFieldCallback;

        /// <summary>
        /// True only between NativeStartup and NativeShutdown; VerifyInitialization throws while it
        /// is false.
        /// </summary>
        private bool _isSmartGlassInitialized = false;


        /// <summary>
        /// Lazy creation with no locking; the first caller creates the instance, and every later
        /// caller gets that same object.
        /// </summary>
        internal static SmartGlassControllerImplementation getInstanceImplementation()
        {
            if (sSmartGlassController == null)
            {
                sSmartGlassController = new SmartGlassControllerImplementation();
            }
            return sSmartGlassController;
        }

        /// <summary>
        /// Builds the localized button labels, then registers all native callbacks in a single
        /// call. The flag is set only after the native call returns, so methods guarded by
        /// VerifyInitialization fail until then. Startup itself is not guarded, so a second call
        /// starts the native side again.
        /// </summary>
        public override void NativeStartup()
        {
            // Encoding.Unicode yields two bytes per UTF-16 code unit, so a two-letter label such
            // as "OK" gives a 4-byte array and a length of 4.
            byte[] doneButtonStrBytes = Encoding.Unicode.GetBytes(LocalizationManager.Instance.GetStringByTag("DONE"));
            byte[] cancelButtonStrBytes = Encoding.Unicode.GetBytes(LocalizationManager.Instance.GetStringByTag("CANCEL").ToUpper());
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "NativeStartup");
            UnityBridge_NativeSmartGlass_Startup(TFConfig.TelneTroXboxTitleId,
                                                  "<SMARTGLASS_APP_KEY>",
                                                  "<SMARTGLASS_APP_CONFIG>",
                                                  InternalLoginStateChangedCallback,
                                                  InternalDiscoveredConsolesCallback,
                                                  InternalConnectionStateChangedCallback, // connection state
                                                  InternalNetworkConnectionStateChangedCallback,
                                                  InternalTitleLocationUpdateCallback,
                                                  InternalTitleChannelEstablishedCallback,
                                                  InternalTitleConnectionUpdateCallback,
                                                  InternalMessageReceivedCallback,
                                                  SetLogLevelWithInt,
                                                  doneButtonStrBytes,
                                                  doneButtonStrBytes.Length,
                                                  cancelButtonStrBytes,
                                                  cancelButtonStrBytes.Length);

            _isSmartGlassInitialized = true;
        }

        /// <summary>
        /// Throws if startup has not run, so a second shutdown in a row throws. After shutdown the
        /// flag is cleared and the reconnection target is dropped, so ReconnectConnection will
        /// throw until the next startup.
        /// </summary>
        public override void NativeShutdown()
        {
            VerifyInitialization();
            UnityBridge_NativeSmartGlass_Shutdown();
            _isSmartGlassInitialized = false;
            _lastConnectedConsole = null;
        }

        /// <summary>
        /// Clearing _lastConnectedConsole before disconnecting makes a later ReconnectConnection
        /// return false. Passing true keeps the target, so the same console can be reached again.
        /// </summary>
        public override void NativeDisconnectConnection(bool allowReconnection)
        {
            VerifyInitialization();
            if(!allowReconnection)
            {
                _lastConnectedConsole = null;
            }
            UnityBridge_NativeSmartGlass_DisconnectConnection();
        }

        /// <summary>
        /// Reuses only the stored host. It registers no new callbacks, so the ones from the last
        /// NativeConnectByAddress receive the new connection's events. Returns true once the native
        /// connect has been requested, not once the connection succeeds.
        /// </summary>
        public override bool ReconnectConnection()
        {
            VerifyInitialization();
            if (_lastConnectedConsole != null)
            {
                SmartGlassController.getInstance().NativeLog(LogLevel.INFO, "Reconnect to " + _lastConnectedConsole._host);
                UnityBridge_NativeSmartGlass_ConnectByAddress(_lastConnectedConsole._host);
                return true;
            }
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, GetType() + ".ReconnectConnection() - no connection to reconnect");
            return false;
        }

        /// <summary>
        /// Drops the target without touching the native connection and without checking
        /// initialization.
        /// </summary>
        public override void ClearReconnection()
        {
            _lastConnectedConsole = null;
        }

        /// <summary>
        /// The callback is stored before the native call, so a state change reported during that
        /// call still finds it. It fires at most once and is then cleared.
        /// </summary>
        public override void NativeLogin(LoginAction action, string sandboxId, LoginStateChangedCallbackDelegate callback)
        {
            VerifyInitialization();
            _loginStateChangedCallback = callback;
            UnityBridge_NativeSmartGlass_DoLoginAction((int)action, sandboxId, "https://login.live.com/oauth20_authorize.srf?client_id=<LIVE_CLIENT_ID>&redirect_uri=https://login.live.com/oauth20_desktop.srf&response_type=token&display=touch&scope=service::user.auth.xboxlive.com::MBI_SSL", "oauth20_desktop.srf", "https://login.live.com/oauth20_logout.srf", "oauth20_logout.srf");
        }

        private void NetworkConnectionStateUpdated(bool accessible)
        {
            SmartGlassController.getInstance().NativeLog(LogLevel.INFO, "Connection state changed to " + accessible + ".");
        }

        public override void NativeCancelLoginAction()
        {
            VerifyInitialization();
            UnityBridge_NativeSmartGlass_CancelLoginAction();
        }

        /// <summary>
        /// One-shot like login: the callback receives one console list and is then cleared, so each
        /// discovery needs a new registration.
        /// </summary>
        public override void NativeDiscoverConsoles(DiscoveredConsolesCallbackDelegate callback)
        {
            VerifyInitialization();
            _discoveredConsolesCallback = callback;
            UnityBridge_NativeSmartGlass_DiscoverConsoles();
        }

        public override void CheckNetworkConnectionState(NetworkConnectionStateChangedCallbackDelegate callback)
        {
            VerifyInitialization();
            _networkConnectionStateCallback = callback;
            UnityBridge_NativeSmartGlass_CheckNetworkConnection();
        }

        /// <summary>
        /// All four callbacks and the target console are stored before the native call, so events
        /// raised during the call are delivered. A null delegate simply means that event kind is
        /// ignored.
        /// </summary>
        public override void NativeConnectByAddress(SmartGlassConsole console,
                                                    ConnectionStateChangedCallbackDelegate connectionCallback,
                                                    TitleLocationUpdateCallbackDelegate locationUpdateCallback,
                                                    TitleChannelEstablishedCallbackDelegate channelCallback,
                                                    TitleConnectionUpdateCallbackDelegate titleConnectionCallback)
        {
            VerifyInitialization();
            _connectionStateCallback = connectionCallback;
            _channelCallback = channelCallback;
            _titleLocationUpdateCallback = locationUpdateCallback;
            _titleConnectionCallback = titleConnectionCallback;
            _lastConnectedConsole = console;
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "Connect to " + console._host);
            UnityBridge_NativeSmartGlass_ConnectByAddress(console._host);
        }

        public override void SetMessageReceivedCallback(MessageReceivedCallbackDelegate callback)
        {
            VerifyInitialization();
            _messageReceivedCallback = callback;
        }

        /// <summary>
        /// Skips VerifyInitialization, so it works before NativeStartup. The result arrives through
        /// InternalNativeVersionFoundCallback.
        /// </summary>
        public override void NativeVersion()
        {
            UnityBridge_NativeSmartGlass_GetVersion(new InternalNativeVersionFoundCallbackDelegate(InternalNativeVersionFoundCallback));
        }

        public override SmartGlassConsole GetLastConnectedConsole()
        {
            return _lastConnectedConsole;
        }

        public override string GetDeviceModel()
        {
            return SystemInfo.deviceModel;
        }

        /// <summary>
        /// Not guarded by VerifyInitialization. The done button uses the "CONNECT" label here
        /// instead of the "DONE" label used at startup. Each string is converted to UTF-16 bytes
        /// and sent with its byte count.
        /// </summary>
        public override void NativeTextField(string currentText, string defaultText, TextFieldType type, TextFieldCallbackDelegate callback)
        {
            _textFieldCallback = callback;
            byte[] doneButtonStrBytes = Encoding.Unicode.GetBytes(LocalizationManager.Instance.GetStringByTag("CONNECT"));
            byte[] cancelButtonStrBytes = Encoding.Unicode.GetBytes(LocalizationManager.Instance.GetStringByTag("CANCEL").ToUpper());
            byte[] currentTextStrBytes = Encoding.Unicode.GetBytes(currentText);
            byte[] defaultTextStrBytes = Encoding.Unicode.GetBytes(defaultText);            
            UnityBridge_NativeSmartGlass_TextField(doneButtonStrBytes,
                                                    doneButtonStrBytes.Length,
                                                    cancelButtonStrBytes,
                                                    cancelButtonStrBytes.Length,
                                                    currentTextStrBytes,
                                                    currentTextStrBytes.Length,
                                                    defaultTextStrBytes,
                                                    defaultTextStrBytes.Length,
                                                    (int)type,
                                                    new InternalTextFieldCallbackDelegate(InternalTextFieldCallback));
        }

        /// <summary>
        /// Static passthrough with no initialization check.
        /// </summary>
        public static long DeviceFreeBytes()
        {
            return UnityBridge_Native_DeviceFreeBytes();
        }

        public override void NativeLog(string logStr)
        {
            NativeLog(LogLevel.INFO, logStr);
        }

        /// <summary>
        /// A message is forwarded only when its level is at or above m_currentLogLevel, so equal
        /// levels pass and lower ones are dropped before reaching the native side.
        /// </summary>
        public override void NativeLog(LogLevel level, string logStr)
        {
            if (level >= m_currentLogLevel)
            {
                UnityBridge_NativeSmartGlass_Log(level, logStr);
            }
        }

        internal delegate void SetLogLevelWithIntDelegate(int level);
        /// <summary>
        /// Lets the native side change the managed log level; the raw integer is cast to LogLevel
        /// without a range check.
        /// </summary>
        [MonoPInvokeCallback(typeof(SetLogLevelWithIntDelegate))]
        private static void SetLogLevelWithInt(int level)
        {
            SmartGlassController.getInstance().SetLogLevel((LogLevel)level);
        }

        /// <summary>
        /// Guard used at the start of the public native actions so they fail in managed code
        /// instead of calling the native layer before startup or after shutdown.
        /// </summary>
        private void VerifyInitialization()
        {
            if(!_isSmartGlassInitialized)
            {
                throw new Exception("SmartGlass not initialized");
            }
        }

        private delegate void InternalNativeVersionFoundCallbackDelegate(string version);
        /// <summary>
        /// Runs directly, with no Invoker hop: it stores the version on AppController and logs it.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalNativeVersionFoundCallbackDelegate))]
        private static void InternalNativeVersionFoundCallback(string version)
        {
            AppController.Instance.AppVersion = version;
            SmartGlassController.Instance.NativeLog(LogLevel.INFO, "Version: " + AppController.Instance.AppVersion);
        }

        private delegate void InternalLoginStateChangedCallbackDelegate(int state);
        /// <summary>
        /// Logs at once, then queues the delivery. Inside the queued work, the callback is copied
        /// and the field cleared before the call, so a callback that starts another login keeps its
        /// newly registered callback instead of having it wiped.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalLoginStateChangedCallbackDelegate))]
        private static void InternalLoginStateChangedCallback(int state)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalLoginStateChangedCallback");
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "state: '" + state + "'");
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._loginStateChangedCallback != null)
                {
                    LoginState loginState = (LoginState)state;
                    LoginStateChangedCallbackDelegate loginCallback = getInstanceImplementation()._loginStateChangedCallback;
                    getInstanceImplementation()._loginStateChangedCallback = null;
                    loginCallback(loginState);
                }
            }));
        }

        private delegate void InternalDiscoveredConsolesCallbackDelegate(string jsonArrayStr);
        /// <summary>
        /// The JSON is parsed before the work is queued, so the queued work only delivers a ready
        /// list. An empty array still delivers an empty list and clears the callback.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalDiscoveredConsolesCallbackDelegate))]
        private static void InternalDiscoveredConsolesCallback(string jsonArrayStr)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalDiscoveredConsolesCallback");
            JSONNode consolesJsonArr = JSON.Parse(jsonArrayStr);
            List<SmartGlassConsole> consoles = new List<SmartGlassConsole>();
            for (var i = 0; i < consolesJsonArr.Count; ++i)
            {
                var consoleJson = consolesJsonArr[i];
                // Each array element is turned into a console by the SmartGlassConsole
                // constructor.
                var console = new SmartGlassConsole(consoleJson);
                consoles.Add(console);
            }
            Invoker.Instance.Add(new Invoker.InvokeRequest(() =>
            {
                if (getInstanceImplementation()._discoveredConsolesCallback != null)
                {
                    DiscoveredConsolesCallbackDelegate discoveredCallback = getInstanceImplementation()._discoveredConsolesCallback;
                    getInstanceImplementation()._discoveredConsolesCallback = null;
                    discoveredCallback(consoles);
                }
            }));
        }

        private delegate void InternalConnectionStateChangedCallbackDelegate(int state, string error);
        /// <summary>
        /// Unlike most callbacks here, this request passes false as the Invoker's second argument.
        /// The callback stays registered, so every state change is delivered.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalConnectionStateChangedCallbackDelegate))]
        private static void InternalConnectionStateChangedCallback(int state, string error)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalConnectionStateChangedCallback");
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "state: '" + state + "' error: '" + error + "'");
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._connectionStateCallback != null)
                {
                    ConnectionState connState = (ConnectionState)state;
                    getInstanceImplementation()._connectionStateCallback(connState, error);
                }
            }, false));
        }

        private delegate void InternalNetworkConnectionStateChangedCallbackDelegate(bool accessible);
        /// <summary>
        /// Persistent callback, set by CheckNetworkConnectionState; each report of accessibility
        /// reaches whatever callback was last registered.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalNetworkConnectionStateChangedCallbackDelegate))]
        private static void InternalNetworkConnectionStateChangedCallback(bool accessible)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalNetworkConnectionStateChangedCallback");
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "Accessible: '" + accessible + "'");
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._networkConnectionStateCallback != null)
                {
                    getInstanceImplementation()._networkConnectionStateCallback(accessible);
                }
            }));
        }

        private delegate void InternalTitleLocationUpdateCallbackDelegate(int location);
        /// <summary>
        /// The raw integer is cast to TitleLocation without a range check.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalTitleLocationUpdateCallbackDelegate))]
        private static void InternalTitleLocationUpdateCallback(int location)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalTitleLocationUpdateCallback");
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "location: '" + location + "'");
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._titleLocationUpdateCallback != null)
                {
                    TitleLocation titleLocation = (TitleLocation)location;
                    getInstanceImplementation()._titleLocationUpdateCallback(titleLocation);
                }
            }));
        }

        private delegate void InternalTitleChannelEstablishedCallbackDelegate(string error);
        /// <summary>
        /// The error string is passed through as received; the null check is on the callback only.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalTitleChannelEstablishedCallbackDelegate))]
        private static void InternalTitleChannelEstablishedCallback(string error)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalTitleChannelEstablishedCallback");
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "error: '" + error + "'");
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._channelCallback != null)
                {
                    getInstanceImplementation()._channelCallback(error);
                }
            }));
        }

        private delegate void InternalTitleConnectionUpdateCallbackDelegate(bool isConnected);
        /// <summary>
        /// Persistent callback from NativeConnectByAddress, also reused after ReconnectConnection.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalTitleConnectionUpdateCallbackDelegate))]
        private static void InternalTitleConnectionUpdateCallback(bool isConnected)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalTitleConnectionUpdateCallback " + isConnected);
            Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                if (getInstanceImplementation()._titleConnectionCallback != null)
                {
                    getInstanceImplementation()._titleConnectionCallback(isConnected);
                }
            }));
        }

        internal delegate void InternalMessageReceivedCallbackDelegate(string msgJson);
        /// <summary>
        /// Parsing happens inside try, so malformed JSON is logged through Debug.LogError and no
        /// callback is queued. This request passes true as the Invoker's second argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalMessageReceivedCallbackDelegate))]
        private static void InternalMessageReceivedCallback(string msgJson)
        {
            SmartGlassController.getInstance().NativeLog(LogLevel.VERBOSE, "InternalMessageReceivedCallback");
            try
            {
                JSONNode msg = JSON.Parse(msgJson);
                Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                    if (getInstanceImplementation()._messageReceivedCallback != null)
                    {
                        getInstanceImplementation()._messageReceivedCallback(msg);
                    }
                }, true));
            }
            catch (Exception e)
            {
                Debug.LogError(getInstanceImplementation().GetType() + " error: " + e);
            }
        }

        internal delegate void InternalTextFieldCallbackDelegate(string newText, bool didUserCancel);
        /// <summary>
        /// The callback is read when the queued work runs, so a NativeTextField call made in
        /// between replaces the callback that receives this result.
        /// </summary>
        [MonoPInvokeCallback(typeof(InternalTextFieldCallbackDelegate))]
        private static void InternalTextFieldCallback(string newText, bool didUserCancel)
        {
            SmartGlassController.Instance.NativeLog(LogLevel.VERBOSE, "InternalTextFieldCallback");
            try
            {
                Invoker.Instance.Add(new Invoker.InvokeRequest(() => {
                    if (getInstanceImplementation()._textFieldCallback != null)
                    {
                        getInstanceImplementation()._textFieldCallback(newText, didUserCancel);
                    }
                }));
            }
            catch (Exception e)
            {
                Debug.LogError(getInstanceImplementation().GetType() + " error: " + e);
            }
        }

    } // class SmartGlassControllerImplementation

} // namespace TelneTro
