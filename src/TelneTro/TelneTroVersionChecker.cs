using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

namespace TelneTro
{
	public class TelneTroVersionChecker : MonoBehaviour
	{
		private const SmartGlassController.LogLevel LOGLEVEL = SmartGlassController.LogLevel.DEBUG;

		public static TelneTroVersionChecker sTelneTroVersionChecker = null;
		public static TelneTroVersionChecker Instance
		{
			get { return sTelneTroVersionChecker; }
		}

		private string _appStoreURLString = null;
		private string _targetAppStoreVersionString = null;
		private bool _isDownloadComplete = false;
		
		private float _startTime = 0f;
		private float _waitTime = 10f;

		private bool m_haveShownAppUpdateUI = false;
		
		
		void Awake()
		{
			sTelneTroVersionChecker = this;
		}


		// Use this for initialization
		void Start()
		{
			_startTime = Time.time;
			
			SmartGlassController.Instance.NativeLog(LOGLEVEL, "Downloading version check: " + TFConfig.VERSION_CHECK_JSON_URL);
			StartCoroutine( downloadJSON() );
		}


		private IEnumerator downloadJSON()
		{
			var download = new WWW(TFConfig.VERSION_CHECK_JSON_URL);

			while(!download.isDone)
			{
				yield return download;
			}

			sTelneTroVersionChecker._isDownloadComplete = true;

			if ( string.IsNullOrEmpty(download.error) )
			{
				var response = download.text;
				string platform = string.Empty;
		
				#if UNITY_IPHONE
				platform = "iOS";	// Case sensitive
				#elif UNITY_ANDROID
				platform = "Android";	// Case sensitive
				#endif
		
				JSONNode parseResposne = JSON.Parse(response);

				sTelneTroVersionChecker._appStoreURLString = parseResposne[platform]["appStoreURL"].Value;
				sTelneTroVersionChecker._targetAppStoreVersionString = parseResposne[platform]["version"].Value;
				
				SmartGlassController.Instance.NativeLog(LOGLEVEL, "Target " + platform + " app version is: " + _targetAppStoreVersionString + " (" + AppController.Instance.AppVersion + ")");
			}
			else
			{
				SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Error checking version for update. " + download.error);
			}

			download.Dispose();
		}



		#region Uninteresting Functions
		public bool CanProgressPastSplashScreen()
		{
			if (_isDownloadComplete == false)
			{
				return false;
			}

			if ((_appStoreURLString != null) && (_targetAppStoreVersionString != null))
			{
				string[] currentAppSplitArray = AppController.Instance.AppVersion.Split(new char[] { '.', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				string[] targetAppSplitArray = _targetAppStoreVersionString.Split(new char[] {'.', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
				int splitLength = (currentAppSplitArray.Length < targetAppSplitArray.Length) ? currentAppSplitArray.Length : targetAppSplitArray.Length;
				bool isUpdateAvailable = false;
				for (int i=0; i<splitLength; i++)
				{
					int currentNumber = int.Parse(currentAppSplitArray[i]);
					int targetNumber = int.Parse(targetAppSplitArray[i]);
					if (currentNumber > targetNumber)
					{
						break;
					}
					else if (currentNumber < targetNumber)
					{
						isUpdateAvailable = true;
						break;
					}
				}

				if (isUpdateAvailable == true)
				{
					if (m_haveShownAppUpdateUI == false)
					{
						UILogic.getInstance().TriggerAppUpdateUI();
						m_haveShownAppUpdateUI = true;
					}

					return false;
				}
			}
			
			
			return true;
		}


		public void OpenAppUpdateURL()
		{
			Application.OpenURL(_appStoreURLString);
		}
		#endregion


		#region Time Out Mechanism
		void Update()
		{
			if (Time.time >= (_startTime + _waitTime))
			{
				StopAllCoroutines();
				_isDownloadComplete = true;
				gameObject.SetActive(false);
			}
		}
		#endregion
	}	// End of TelneTroVersionChecker class
}	// End of TelneTro namespace
