/*
 * Picks a LOW or HIGH asset quality for the device from a JSON list shipped in the
 * DeviceQualityList bundle, and tells waiting callers when that choice is made.
 * OnAssetManifestLoaded starts the load with a remote check. On success, OnLoadSuccess parses the
 * list, chooses a quality, sets FFBundleManager's static quality settings and keeps the
 * ortho-camera table. It then clears the loading flag, unloads the bundle and runs the queued
 * callbacks. On failure, a dialog offers a remote retry or a local load. Callbacks registered
 * before loading completes are queued; ones registered afterwards run at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using WELRITEC;

namespace TelneTro
{
	public class DeviceQualityController
	{
		/// <summary>
		/// Top-level keys of the parsed list: thresholds and quality list are read in
		/// OnLoadSuccess, the ortho entry is kept for IsOrthoCameraOnlyDevice.
		/// </summary>
		const string	KEY_OS_THRESHOLDS = "OS Thresholds";
		const string	KEY_QUALITY_LIST = "Quality List";
		const string	KEY_ORTHO_CAMERA_ONLY = "Ortho Camera Only";
		

		public enum		Level                      { LOW = 0, HIGH = 10 };
		/// <summary>
		/// Aliases for Level, so Normal is the same value as HIGH.
		/// </summary>
		public static class QualityLevel { public const Level Low = Level.LOW, Normal = Level.HIGH; }

		DeviceQualityController() {}


		static DeviceQualityController sDeviceQualityController = null;

        /// <summary>
        /// Created on first access; the constructor is private, so this property is the only way to
        /// get an instance.
        /// </summary>
        public  static DeviceQualityController Instance
		{
			get
			{
				if ( sDeviceQualityController == null )
				{
					sDeviceQualityController = new DeviceQualityController();
				}
				
				return sDeviceQualityController;
			}
		}

		public void OnAssetManifestLoaded()
		{
			LoadDeviceQualityList(true);
		}

        /// <summary>
        /// Starts at HIGH, so reads made before the list loads report high quality.
        /// </summary>
        Level                m_currentQualityLevel = Level.HIGH;
        JSONNode             m_orthoCameraOnlyDevices = null;

		public Level                CrrentQualityLevel    { get { return m_currentQualityLevel; } }
		
        /// <summary>
        /// Cleared only when OnLoadSuccess reaches its end without throwing; after a failed load it
        /// stays true, so registered callbacks stay queued until a retry succeeds.
        /// </summary>
        bool                 m_isLoadingBundle = true;
		public bool          IsLoadingBundle       { get { return m_isLoadingBundle; } }

		/// <summary>
		/// Returns false with the defaults (near 0.01, far float.MaxValue) when the table is not
		/// loaded or has no entry for this device. The key is the model and OS string joined by a
		/// space, the same form as the first quality-list lookup.
		/// </summary>
		public bool          IsOrthoCameraOnlyDevice( out float nearClip, out float farClip )
		{
			nearClip = 0.01f;
			farClip = float.MaxValue;
			
			if ( m_orthoCameraOnlyDevices == null ) { return false; }
			
			string deviceIdentifier = GetDeviceModel() + " " + SystemInfo.operatingSystem;
			JSONNode clipInfo = m_orthoCameraOnlyDevices[ deviceIdentifier ];
			if ( clipInfo != null )
			{
				nearClip = clipInfo["nearClip"].AsFloat;
				farClip = clipInfo["farClip"].AsFloat;
				return true;
			}

			return false;
		}
		
		public static string		GetDeviceModel()
		{
			return SmartGlassController.Instance.GetDeviceModel();
		}


        private void LoadDeviceQualityList(bool checkForRemoteUpdate)
        {
            // A null URL is passed when no remote check is wanted; RetryBundleLoadCallback passes
            // true and UseLocalBundleLoadCallback passes false.
            FFBundleManager.Instance.LoadBundle(checkForRemoteUpdate ? TFConfig.ASSETBUNDLE_URL : null,
                                                "DeviceQualityList",
                                                OnLoadSuccess, OnLoadFail);
        }

        void OnLoadSuccess(string bundleName, AssetBundle bundle)
        {
            try
            {
                TextAsset deviceQualityListAsset = bundle.Load("DeviceQualityList") as TextAsset;
                JSONNode qualityListJson = JSON.Parse(deviceQualityListAsset.text);

                if (qualityListJson != null)
                {
                    string quality = null;

                    JSONNode osThresholds = qualityListJson[KEY_OS_THRESHOLDS];
                    JSONNode iosThresholds = osThresholds["iOS"];

                    JSONNode qualityList = qualityListJson[KEY_QUALITY_LIST];

                    // Lookup order: the exact model plus OS string, then the model plus a generic
                    // " iOS" suffix, then the hardware thresholds.
                    if (quality == null && GetDeviceModel() != null && SystemInfo.operatingSystem != null)
                    {
                        quality = qualityList[GetDeviceModel() + " " + SystemInfo.operatingSystem];
                    }

                    if (quality == null && GetDeviceModel() != null)
                    {
                        quality = qualityList[GetDeviceModel() + " iOS"];
                    }

                    if (quality == null)
                    {
                        // Determine quality via thresholds
                        JSONArray ramArray = iosThresholds["RAM"] as JSONArray;
                        JSONArray vramArray = iosThresholds["VRAM"] as JSONArray;
                        JSONArray dpiArray = iosThresholds["DPI"] as JSONArray;

                        // Each threshold compares against the first array element, and any one
                        // test that falls short forces Low. For example, a RAM threshold of [1024]
                        // with systemMemorySize 512 gives Low. A reported RAM size of zero or less
                        // skips the RAM test.
                        quality = "High";

                        if (vramArray != null && SystemInfo.graphicsMemorySize < vramArray[0].AsInt) { quality = "Low"; }
                        if (ramArray != null && SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < ramArray[0].AsInt) { quality = "Low"; }
                        if (dpiArray != null && Screen.dpi < dpiArray[0].AsInt) { quality = "Low"; }
                    }

                    SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.INFO, "Bundle Quality: " + quality );

                    // The comparison ignores case, and any value other than "high" selects LOW.
                    // Only LOW turns on single-request loading; the HIGH branch leaves that flag
                    // as it was.
                    if (quality.ToLower().Equals("high"))
                    {
						m_currentQualityLevel = Level.HIGH;
                        FFBundleManager.BundleQuality = string.Empty;
                    }
                    else
                    {
						m_currentQualityLevel= Level.LOW;
                        FFBundleManager.BundleQuality = "_low";
                        FFBundleManager.UseSingleRequestLoading = true;
                    }

                    m_orthoCameraOnlyDevices = qualityListJson[KEY_ORTHO_CAMERA_ONLY];
                }

                m_isLoadingBundle = false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                // If the exception came before m_isLoadingBundle was cleared, the finally block
                // skips the callbacks and the failure dialog takes over.
                OnLoadFail( bundleName, null );
            }
            finally
            {
                // Unloading with true destroys the TextAsset too, so parsing must come first.
                // Queued callbacks fire here once the list has loaded.
                FFBundleManager.Instance.UnloadBundle(bundleName, true);

                if (!m_isLoadingBundle) { DeviceQuailityLoaded(); }
            }
        }

        void OnLoadFail(string bundleName, AssetBundle bundle)
        {
            Debug.LogError("Loading Device Quality Failed");

            // The dialog's two buttons lead back to LoadDeviceQualityList, with or without the
            // remote check.
            StartUpController.Instance.ShowBundleLoadFailed(RetryBundleLoadCallback, UseLocalBundleLoadCallback);
        }

        void RetryBundleLoadCallback()
        {
            LoadDeviceQualityList( true );
        }

        void UseLocalBundleLoadCallback()
        {
			LoadDeviceQualityList( false );
        }
		
		public delegate void DeviceQuailityLoadedCallbackDelegate();
		List<DeviceQuailityLoadedCallbackDelegate> m_deviceQuailityLoadedCallbacks = new List<DeviceQuailityLoadedCallbackDelegate>();
		/// <summary>
		/// While loading, callbacks are queued. Afterwards they run immediately, because the queue
		/// has already been replaced by null.
		/// </summary>
		public void RegisterForDeviceQuailityLoadedCallback( DeviceQuailityLoadedCallbackDelegate callback )
		{
			if ( m_isLoadingBundle )
			{
				m_deviceQuailityLoadedCallbacks.Add(callback);
			}
			else
			{
				callback();
			}
		}
		
		void DeviceQuailityLoaded()
		{
			// Runs the queued callbacks in registration order, then drops the list, so later
			// registrations take the direct-call branch.
			ListUtil.ForEach( m_deviceQuailityLoadedCallbacks, callback => callback() );
			m_deviceQuailityLoadedCallbacks = null;
		}
	}
}
