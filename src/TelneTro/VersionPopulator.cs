/*
 * Rebuilds a one-line status label on the attached GUIText every frame from the build type, the
 * app version held by AppController, the device quality level, the current game state and the Xbox
 * connection or device role; Start turns the component off when no GUIText is attached, so Update
 * never runs without one.
 */
using UnityEngine;

namespace TelneTro
{
	public class VersionPopulator : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			if (!guiText)
			{
				SmartGlassController.getInstance().NativeLog("VersionPopulator needs a GUIText component!");
				enabled = false;
				return;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			string versionLabel = string.Empty;
			string buildType = BuildInfo.IsPhoneBuild() ? "Phone" : "Tablet";

			// The HIGH level yields an empty string, so at high quality the label shows two spaces
			// in a row.
			string deviceQuality = DeviceQualityController.Instance.CrrentQualityLevel == DeviceQualityController.Level.HIGH ? string.Empty : DeviceQualityController.Instance.CrrentQualityLevel.ToString();

			string extraInfo = string.Empty;
			// Being disconnected outranks the device role, and a connected device that is neither
			// primary nor secondary gets no suffix.
			if (!XboxConnectionManager.Instance.IsConnectedToRunningTitle)
			{
				extraInfo = ", disconnected";
			}
			else if (GameState.Instance.CurrentDeviceState == GameState.XboxDeviceState.SecondaryDevice)
			{
				extraInfo = ", secondary device";
			}
			else if (GameState.Instance.CurrentDeviceState == GameState.XboxDeviceState.PrimaryDevice)
			{
				extraInfo = ", primary device";
			}

			guiText.text = versionLabel + buildType + " v" + AppController.Instance.AppVersion + " " + deviceQuality + " " + GameState.Instance.CurrentState + extraInfo;
		}
	}
}
