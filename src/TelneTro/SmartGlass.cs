/*
 * Describes consoles found for the second-screen link and declares the platform bridge that finds,
 * logs in to and talks to them. A SmartGlassConsole is built either from a bare host or from a
 * JSON record, and turns itself into display text. SmartGlassController is an abstract base: its
 * static accessors forward to SmartGlassControllerImplementation, and the native operations report
 * results through the callback delegates passed in.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace TelneTro
{
	// device status codes from DeviceConnectionState

	public class SmartGlassConsole
	{
		public string _deviceId = string.Empty;
		public string _name = string.Empty;
		public string _host = string.Empty;
		public DeviceStatus _status = DeviceStatus.Unknown;

		public SmartGlassConsole(string host)
		{
			_deviceId = string.Empty;
			_name = string.Empty;
			_host = host;
			_status = DeviceStatus.Unknown;
		}

		public SmartGlassConsole(JSONNode node)
		{
			_deviceId = node["deviceId"];
			_name = node["name"];
			_host = node["host"];
			// The integer is cast directly, so a value outside 0 to 3 is kept as an unnamed
			// DeviceStatus.
			_status = (DeviceStatus)node["status"].AsInt;
		}

		public override string ToString()
		{
			return base.ToString() + " - deviceId: " + _deviceId + " name: " + _name + " host: " + _host + " status: " + _status;
		}

		public String GetUiString(bool includeHostIP, bool includeStatus)
		{
			// The status text is filled in only for Unavailable. For an available console with
			// both flags, the result is the name, then the host in brackets followed by a trailing
			// space.
			String status = String.Empty;
			if (_status == DeviceStatus.Unavailable)
			{
				status = LocalizationManager.Instance.GetStringByTag("offline");
			}
			
			if (includeHostIP == true && includeStatus == true)
			{
				return _name + " (" + _host + " " + status + ")";
			}
			else if (includeStatus == true)
			{
				return _name + " (" + status + ")";
			}
			else if (includeHostIP == true)
			{
				return _name + " (" + _host + ")";
			}
			else
			{
				return _name;
			}
		}

		public enum DeviceStatus
		{
			Unknown = 0,
			DiscoveringAvailability = 1,
			Available = 2,
			Unavailable = 3
		}
	}

	public abstract class SmartGlassController
	{
		private static SmartGlassController sSmartGlassController;

		public enum ConnectionState
		{
			Disconnected = 0,
			Connecting = 1,
			Connected = 2,
			Error = 3,
			Disconnecting = 4
		};

		public enum LoginAction
		{
			Unknown = -1,
			LogIn = 0,
			LogInSilent = 1,
			LogOut = 2
		};

		public enum LoginState
		{
			LoggedOut = 0,
			LoggedIn = 1,
			LoggedOutAndLoginCancelled = 2
		};

		public enum TextFieldType
		{
			IP_Address = 0,
		};

		public enum TitleLocation
		{
			Full = 0,
			Fill = 1,
			Snapped = 2,
			StartView = 3,
			SystemUI = 4,
			Default = 5,
			/// <summary>
			/// Closed is 65535, outside the 0 to 5 run of the other locations.
			/// </summary>
			Closed = 65535
		};
		
		#region Log Levels
		/// <summary>
		/// The values rise from 1 to 7, from everything up to asserts.
		/// </summary>
		public enum LogLevel
		{
			ALL = 0x0001,//< use when logging everything
			VERBOSE = 0x0002,//< "vlog"
			DEBUG = 0x0003,//< "dlog"
			INFO = 0x0004,//< "ilog"
			WARN = 0x0005,//< "wlog"
			ERROR = 0x0006,//< "elog"
			ASSERT = 0x0007,//< when using android_net_services_file_log_assert or android_net_services_logcat_log_assert
		}
		#endregion

		/// <summary>
		/// Holds the level chosen through SetLogLevel, starting at INFO, for subclasses to read.
		/// </summary>
		protected LogLevel m_currentLogLevel = LogLevel.INFO;

		protected SmartGlassController()
		{

		}

		public delegate void ConnectionStateChangedCallbackDelegate(ConnectionState state, string error);

		public delegate void DiscoveredConsolesCallbackDelegate(List<SmartGlassConsole> consolesArray);

		public delegate void LoginStateChangedCallbackDelegate(LoginState state);

		public delegate void MessageReceivedCallbackDelegate(JSONNode msgJsonNode);

		public delegate void NetworkConnectionStateChangedCallbackDelegate(bool accessible);

		public delegate void TextFieldCallbackDelegate(string newText, bool didUserCancel);

		public delegate void TitleChannelEstablishedCallbackDelegate(string error);

		public delegate void TitleConnectionUpdateCallbackDelegate(bool isConnected);

		public delegate void TitleLocationUpdateCallbackDelegate(TitleLocation location);

		/// <summary>
		/// Has the same effect as the Instance property, since both return the implementation's
		/// instance.
		/// </summary>
		public static SmartGlassController getInstance()
		{
			return SmartGlassControllerImplementation.getInstanceImplementation();
		}

		public static SmartGlassController Instance
		{
			get
			{
				return SmartGlassControllerImplementation.getInstanceImplementation();
			}
		}

		/// <summary>
		/// Static, so it needs no controller instance; it forwards to the implementation class.
		/// </summary>
		public static long DeviceFreeBytes()
		{
			return SmartGlassControllerImplementation.DeviceFreeBytes();
		}

		public void SetLogLevel(LogLevel level)
		{
			m_currentLogLevel = level;
		}

		public abstract void NativeStartup();
		
		public abstract void NativeShutdown();
		
		public abstract void NativeDisconnectConnection(bool allowReconnection);
		
		public abstract bool ReconnectConnection();

		public abstract void ClearReconnection();
		
		/// <summary>
		/// Has no return value; the resulting login state arrives through the callback.
		/// </summary>
		public abstract void NativeLogin(LoginAction action, string sandboxId, LoginStateChangedCallbackDelegate callback);
		
		public abstract void NativeCancelLoginAction();
		
		public abstract void NativeDiscoverConsoles(DiscoveredConsolesCallbackDelegate callback);

		public abstract void CheckNetworkConnectionState(NetworkConnectionStateChangedCallbackDelegate callback);

		/// <summary>
		/// Connects to the given console and reports connection state, where the app sits on
		/// screen, channel setup and title connection through four separate callbacks.
		/// </summary>
		public abstract void NativeConnectByAddress(SmartGlassConsole console, ConnectionStateChangedCallbackDelegate connectionCallback, TitleLocationUpdateCallbackDelegate locationUpdateCallback, TitleChannelEstablishedCallbackDelegate channelCallback, TitleConnectionUpdateCallbackDelegate titleConnectionCallback);

		public abstract void SetMessageReceivedCallback(MessageReceivedCallbackDelegate callback);
		
		public abstract void NativeVersion();
		
		public abstract SmartGlassConsole GetLastConnectedConsole();

		public abstract string GetDeviceModel();

		public abstract void NativeTextField(
			string currentText, 
			string defaultText, 
			TextFieldType type, 
			TextFieldCallbackDelegate callback);
		
		public abstract void NativeLog(string logStr);

		public abstract void NativeLog(LogLevel level, string logStr);
	}
}
