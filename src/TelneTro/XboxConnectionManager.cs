using System.Collections.Generic;

namespace TelneTro
{
	/// <summary>
	/// Singleton that keeps the console session over SmartGlassController: discovery, connect,
	/// reconnect, disconnect, the network state and the connection-lost listeners. The native
	/// callbacks reach it on the main thread through the Invoker.
	/// </summary>
	public class XboxConnectionManager
	{
		public delegate void ConnectionCallback(bool isConnected, string error);
		public delegate void ConnectionLostCallback(string error);
		public delegate void CompletionCallback();

		private XboxConnectionManager()
		{
		}

		private static XboxConnectionManager sXboxConnectionManager = null;
		public static XboxConnectionManager Instance
		{
			get
			{
				if (sXboxConnectionManager == null)
				{
					sXboxConnectionManager = new XboxConnectionManager();
				}
				return sXboxConnectionManager;
			}
		}

		public bool isConnectedToXbox { get; private set; }
		public bool isConnectedToGameTitle { get; private set; }
		public bool IsConnectedToRunningTitle { get; private set; }
		public List<SmartGlassConsole> ConsolesList { get; private set; }

		private bool m_hasNetworkConnection = true;
		private bool m_isDisconnecting = false;
		private bool m_doNotSetOffline = false;
		private ConnectionCallback m_connectedCallback;
		private ConnectionCallback m_titleConnectedCallback;
		private CompletionCallback m_disconnectedCallback;
		private List<ConnectionLostCallback> m_connectionLostCallbacks = new List<ConnectionLostCallback>();

		public bool HasNetworkConnection()
		{
			return m_hasNetworkConnection;
		}

		/// <summary>
		/// Keeps the network state for HasNetworkConnection from every native report; cb may be null.
		/// </summary>
		public void SetupNetworkConnectionCheck(SmartGlassController.NetworkConnectionStateChangedCallbackDelegate cb)
		{
			SmartGlassController.Instance.CheckNetworkConnectionState((accessible) =>
			{
				m_hasNetworkConnection = accessible;
				if (cb != null)
				{
					cb(accessible);
				}
			});
		}

		/// <summary>
		/// Listeners for a loss of the session that nobody asked for; deliberate disconnects do not
		/// call them.
		/// </summary>
		public void AddConnectionLostCallback(ConnectionLostCallback cb)
		{
			m_connectionLostCallbacks.Add(cb);
		}

		public void discoverXboxes(ConnectionCallback cb)
		{
			discoverAndConnectToXbox(cb, false);
		}

		/// <summary>
		/// Fills ConsolesList. If allowed, connects to the last console when it is available again,
		/// else to the only available one; otherwise reports (false, null) so the list is offered.
		/// </summary>
		public void discoverAndConnectToXbox(ConnectionCallback cb, bool allowAutoConnect)
		{
			SmartGlassController.Instance.NativeDiscoverConsoles((consoles) =>
			{
				ConsolesList = consoles;
				List<SmartGlassConsole> available = consoles.FindAll((c) => c._status == SmartGlassConsole.DeviceStatus.Available);
				SmartGlassConsole last = SmartGlassController.Instance.GetLastConnectedConsole();
				SmartGlassConsole console = (last != null) ? available.Find((c) => c._host == last._host) : null;
				if (console == null && available.Count == 1)
				{
					console = available[0];
				}
				if (allowAutoConnect && console != null)
				{
					connectToConsole(console, cb, null);
				}
				else
				{
					cb(false, null);
				}
			});
		}

		public void connectToConsole(SmartGlassConsole console, ConnectionCallback connectedCb, ConnectionCallback titleConnectedCb)
		{
			m_connectedCallback = connectedCb;
			m_titleConnectedCallback = titleConnectedCb;
			SmartGlassController.Instance.NativeConnectByAddress(console, ConnectionStateChanged, null, TitleChannelEstablished, TitleConnectionUpdate);
		}

		/// <summary>
		/// Redials the remembered console; the native side reuses the handlers of connectToConsole.
		/// </summary>
		public void ReconnectConnection(ConnectionCallback cb)
		{
			m_connectedCallback = cb;
			if (!SmartGlassController.Instance.ReconnectConnection())
			{
				ReportConnected(false, "No console to reconnect to");
			}
		}

		public void ClearReconnection()
		{
			SmartGlassController.Instance.ClearReconnection();
		}

		/// <summary>
		/// The next disconnect leaves GameState as it is (used on pause).
		/// </summary>
		public void DoNotSetOfflineOnDiscconect()
		{
			m_doNotSetOffline = true;
		}

		public void DisconnectFromXbox(CompletionCallback cb)
		{
			disconnectConnection(cb, false);
		}

		/// <summary>
		/// A deliberate disconnect: cb runs once the session is closed (at once if there is none).
		/// </summary>
		public void disconnectConnection(CompletionCallback cb, bool allowReconnection)
		{
			m_disconnectedCallback = cb;
			m_isDisconnecting = isConnectedToXbox;
			SmartGlassController.Instance.NativeDisconnectConnection(allowReconnection);
			if (!m_isDisconnecting)
			{
				Disconnected();
			}
		}

		/// <summary>
		/// Called when no heartbeat came for one interval: the title is lost, so the session is
		/// closed (kept for reconnection) and the connection-lost listeners start their retries.
		/// </summary>
		public void TitleConnectionLost()
		{
			if (isConnectedToXbox)
			{
				disconnectConnection(null, true);
				ClearFlags();
				ConnectionLost("Title connection lost");
			}
		}

		/// <summary>
		/// Signs out of the online service, closing any console session first, and calls cb when
		/// the sign-out has finished.
		/// </summary>
		public void LogoutXboxLive(CompletionCallback cb)
		{
			disconnectConnection(null, false);
			LoginManager.Instance.doLogout();
			WaitForLogout(cb);
		}

		private void WaitForLogout(CompletionCallback cb)
		{
			BrimeVo.Invoker.Instance.AddForInvokeLater(0.1f, () =>
			{
				if (LoginManager.Instance.isSigningOut())
				{
					WaitForLogout(cb);
				}
				else if (cb != null)
				{
					cb();
				}
			});
		}

		private void ConnectionStateChanged(SmartGlassController.ConnectionState state, string error)
		{
			if (state == SmartGlassController.ConnectionState.Connected)
			{
				isConnectedToXbox = true;
				GameState.Instance.onXboxConnected();
				ReportConnected(true, null);
			}
			else if (state == SmartGlassController.ConnectionState.Disconnected || state == SmartGlassController.ConnectionState.Error)
			{
				bool wasConnected = isConnectedToXbox;
				ClearFlags();
				if (m_isDisconnecting)
				{
					Disconnected();
				}
				else if (m_connectedCallback != null)
				{
					ReportConnected(false, string.IsNullOrEmpty(error) ? state.ToString() : error);
				}
				else if (wasConnected)
				{
					ConnectionLost(error);
				}
			}
		}

		private void TitleChannelEstablished(string error)
		{
			isConnectedToGameTitle = string.IsNullOrEmpty(error);
			if (!isConnectedToGameTitle && m_titleConnectedCallback != null)
			{
				m_titleConnectedCallback(false, error);
			}
		}

		private void TitleConnectionUpdate(bool isConnected)
		{
			IsConnectedToRunningTitle = isConnected;
			// The device indicator reads IsConnectedToRunningTitle.
			GameState.Instance.ConnectionStateChanged();
			if (m_titleConnectedCallback != null)
			{
				m_titleConnectedCallback(isConnected, null);
			}
		}

		private void ReportConnected(bool isConnected, string error)
		{
			ConnectionCallback cb = m_connectedCallback;
			m_connectedCallback = null;
			if (cb != null)
			{
				cb(isConnected, error);
			}
		}

		private void Disconnected()
		{
			m_isDisconnecting = false;
			SetOffline();
			CompletionCallback cb = m_disconnectedCallback;
			m_disconnectedCallback = null;
			if (cb != null)
			{
				cb();
			}
		}

		private void ConnectionLost(string error)
		{
			SetOffline();
			WELRITEC.ListUtil.ForEach(m_connectionLostCallbacks, (cb) => cb(error));
		}

		private void ClearFlags()
		{
			isConnectedToXbox = isConnectedToGameTitle = IsConnectedToRunningTitle = false;
			GameState.Instance.ConnectionStateChanged();
		}

		private void SetOffline()
		{
			if (!m_doNotSetOffline)
			{
				GameState.Instance.setGameState(GameState.State.Offline);
			}
			m_doNotSetOffline = false;
		}
	}
}
