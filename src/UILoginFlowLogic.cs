/*
 * Lists discovered consoles and connects to the one the user picks, or to a console built from a
 * manually entered IP address. XBConnectConsoles sorts and stores the list and shows the connect
 * panel; the three slot delegates then read that stored list by position, so it must run before
 * they are used. Rediscovery runs only when a network connection is present. Typed addresses come
 * back through the native text field callback, are checked against the IP pattern, and then either
 * start a connection or show an error dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TelneTro;

public class UILoginFlowLogic : MonoBehaviour
{
	public UIPanel loginFlowPanel = null;
	public UIButton connectIPBtn = null;
	public UITextField connectIPTextField = null;
	public UIButton clearConnectIPTextBtn = null;
	public UIBtnChangePanel rediscoverConsolesBtn = null;

	/// <summary>
	/// Replaced by XBConnectConsoles with the caller's own list, which has been sorted in place, so
	/// the slot delegates index the same object the caller holds.
	/// </summary>
	private List<TelneTro.SmartGlassConsole> m_consoles = new List<TelneTro.SmartGlassConsole>();

	private const bool XBOX_INCLUDE_HOST_IP = true;
	private const bool XBOX_INCLUDE_STATUS = true;

	private const float CONNECT_IP_BUTTON_HIDE_Z_OFFSET = 1.0f;

	private const string VALID_IP_REGEX = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";

	// singleton
	private static UILoginFlowLogic sUILoginFlowLogic = null;
	private UILoginFlowLogic() { }
	public static UILoginFlowLogic Instance
	{
		get { return sUILoginFlowLogic; }
	}
	private void Awake()
	{
		sUILoginFlowLogic = this;
	}

	private void Start()
	{
		// Missing links only produce a warning; setup continues regardless.
		if (!loginFlowPanel || !connectIPBtn || !connectIPTextField || !clearConnectIPTextBtn)
		{
			Debug.LogWarning("UILoginFlowLogic initialized without all required linkages!");
		}

		rediscoverConsolesBtn.AddValueChangedDelegate(DelegateXBRediscoverConsoles);
	}

	/// <summary>
	/// Runs every frame, so the clear button tracks the field's contents as they change.
	/// </summary>
	private void Update()
	{
		// only show the clear text button if there's currently state the text field
		clearConnectIPTextBtn.gameObject.SetActive(connectIPTextField.text.Length > 0);
	}

	public void XBConnectConsoles(List<TelneTro.SmartGlassConsole> consoles)
	{
		// sort the consoles so that available host ips are first
		consoles.Sort((TelneTro.SmartGlassConsole sgc1, TelneTro.SmartGlassConsole sgc2) =>
			{
				if (sgc1._status != sgc2._status)
				{
					return (sgc1._status == TelneTro.SmartGlassConsole.DeviceStatus.Available) ? -1 : 1;
				}
				return sgc1.GetUiString(XBOX_INCLUDE_HOST_IP, XBOX_INCLUDE_STATUS).CompareTo(sgc2.GetUiString(XBOX_INCLUDE_HOST_IP, XBOX_INCLUDE_STATUS));
			});

		m_consoles = consoles;
		UILogic.getInstance().BringInConnectPanel();

		// activate connect ip button and hide IP text field of Xbox list
		connectIPBtn.gameObject.SetActive(true);
		// The text field and its text are hidden by disabling their renderers rather than
		// deactivating the object.
		connectIPTextField.renderer.enabled = false;
		connectIPTextField.spriteText.renderer.enabled = false;
	}

	public void XBConnectSuccess()
	{
		UILogic.getInstance().XBConnectSuccess(true);
	}

	public void XBConnectFail(string error)
	{
		UILogic.getInstance().XBConnectFail(error);
	}

	/// <summary>
	/// Slots 1 to 3 map to positions 0 to 2 of the sorted list; the count check makes a tap on an
	/// empty slot do nothing.
	/// </summary>
	private void DelegateXBConnect1(IUIObject obj)
	{
		if (m_consoles != null && m_consoles.Count > 0)
		{
			TriggerXBConnect(m_consoles[0]);
			UILogic.getInstance().BringInConnectAttemptPanel(m_consoles[0]);
		}
	}

	private void DelegateXBConnect2(IUIObject obj)
	{
		if (m_consoles != null && m_consoles.Count > 1)
		{
			TriggerXBConnect(m_consoles[1]);
			UILogic.getInstance().BringInConnectAttemptPanel(m_consoles[1]);
		}
	}

	private void DelegateXBConnect3(IUIObject obj)
	{
		if (m_consoles != null && m_consoles.Count > 2)
		{
			TriggerXBConnect(m_consoles[2]);
			UILogic.getInstance().BringInConnectAttemptPanel(m_consoles[2]);
		}
	}

	public void DelegateXBRediscoverConsoles(IUIObject obj)
	{
		// Without a network, no discovery starts and a dialog explains that internet is required.
		if (XboxConnectionManager.Instance.HasNetworkConnection())
		{
			UILogic.getInstance().BringInDiscoveringXboxesPanel();
			StartUpController.Instance.discoverXboxes();
		}
		else
		{
			UILogic.getInstance().InternetRequiredDialog();
		}
	}

	public void TriggerXBConnect(TelneTro.SmartGlassConsole console)
	{
		TelneTro.SmartGlassController.getInstance().NativeLog("Attempt Xbox Connect!");
		TelneTro.StartUpController.Instance.connectToXbox(console);
	}

	private void ConnectToIPButtonClicked()
	{
		// The field opens empty, and the entered text arrives later through
		// ConnectToIPNativeCallback.
		TelneTro.SmartGlassController.Instance.NativeTextField(string.Empty, TelneTro.LocalizationManager.Instance.GetStringByTag("Enter IP Address Of Xbox"), TelneTro.SmartGlassController.TextFieldType.IP_Address, ConnectToIPNativeCallback);
	}

	private void ClearConnectIPTextButtonClicked()
	{
	}

	private void ConnectToIP()
	{
	}

	private void ConnectToIPNativeCallback(string ipAddress, bool didUserCancel)
	{
		ValidateIPAddressField(ipAddress, didUserCancel);
	}
	private void ValidateIPAddressField(string ipAddress, bool didUserCancel)
	{
		// A cancelled or empty entry is dropped with no feedback.
		if (didUserCancel == false && ipAddress.Length > 0)
		{
			Regex regex = new Regex(VALID_IP_REGEX);

			if (regex.IsMatch(ipAddress))
			{
				// The typed address also serves as the display name, and the console then takes
				// the same connect path as a listed one.
				TelneTro.SmartGlassConsole sgConsole = new TelneTro.SmartGlassConsole(ipAddress);
				sgConsole._name = ipAddress;

				TriggerXBConnect(sgConsole);
				UILogic.getInstance().BringInConnectAttemptPanel( sgConsole );
			}
			else
			{
				// truncate keyboard string before diaplaying as error
				const int MAX_IP_ADDRESS_LENGTH = 128;

				// A 200 character entry is shown as its first 128 characters followed by "...".
				if (ipAddress != null && ipAddress.Length > MAX_IP_ADDRESS_LENGTH)
				{
					ipAddress = ipAddress.Substring(0, MAX_IP_ADDRESS_LENGTH) + "...";
				}

				// Shows a single OK button with no callback that dismisses on press; the dim-out
				// flag also disables the arm buttons.
				UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
					TelneTro.LocalizationManager.Instance.GetStringByTag("\"{0}\" IS NOT A VALID IP ADDRESS", (object)ipAddress), TelneTro.LocalizationManager.Instance.GetStringByTag("OK"), null, null,
					null, null, true, true);
			}
		}
	}
}
