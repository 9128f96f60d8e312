/*
 * Coordinates startup as a lazily created singleton. It polls the loading state of several other
 * singletons to decide whether the splash screen may end or a download is running. It also
 * collects retry and skip callbacks for one shared bundle-failure dialog, and routes sign-in and
 * console discovery requests to LoginManager and XboxConnectionManager. Results come back through
 * private callbacks that turn them into UILogic or UILoginFlowLogic calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelneTro
{
    public class StartUpController
    {
        private StartUpController()
        {
        }

        private static StartUpController sStartUpController = null;
        public static StartUpController Instance
        {
            get
            {
                if (sStartUpController == null)
                {
                    sStartUpController = new StartUpController();
                }
                return sStartUpController;
            }
        }

        /// <summary>
        /// Checks run in order and the first blocking one returns false: device quality or
        /// localization loading, short disk space, a pending download confirmation, other bundle
        /// loads, then the version checker. The disk space check is given Time.deltaTime on each
        /// call.
        /// </summary>
        public bool CanProgressPastSplashScreen()
        {
            if (DeviceQualityController.Instance.IsLoadingBundle || LocalizationManager.Instance.IsLoadingBundle)
            {
                return(false);
            }
            if (!DiskSpaceCheckController.Instance.HasSufficientDiskSpace(Time.deltaTime))
            {
                return(false);
            }
            if (ConfirmRemoteAssetBundleDownloadController.Instance.IsConfirmingDownload)
            {
                return(false);
            }
            if (ChallengeController.Instance.IsLoadingChallengeBundle || UniverseDataManager.Instance.IsLoadingUniverseJsonBundle || MapIconController.IsLoadingBundles || StartupLoadTexturesController.Instance.IsLoadingBundle || !TelneTroVersionChecker.Instance.CanProgressPastSplashScreen())
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Returns false while device quality or localization bundles load or disk space is short,
        /// even if a download is running, so those states take priority. An active download counts
        /// before a pending confirmation; otherwise only challenge, universe JSON or map icon
        /// loading counts as downloading.
        /// </summary>
        public bool IsDownloadingAssets()
        {
			if (DeviceQualityController.Instance.IsLoadingBundle || LocalizationManager.Instance.IsLoadingBundle)
			{
                return(false);
            }
            if (!DiskSpaceCheckController.Instance.HasSufficientDiskSpace(Time.deltaTime))
            {
                return(false);
            }
            if (ConfirmRemoteAssetBundleDownloadController.Instance.IsDownloading)
            {
                return(true);
            }
            if (ConfirmRemoteAssetBundleDownloadController.Instance.IsConfirmingDownload)
            {
                return(false);
            }
            return(ChallengeController.Instance.IsLoadingChallengeBundle || UniverseDataManager.Instance.IsLoadingUniverseJsonBundle || MapIconController.IsLoadingBundles);
        }

        /// <summary>
        /// Several failing loaders can call this. Only a call made while the lists are empty opens
        /// the dialog; later calls just add their callbacks, so one button press answers all of
        /// them. Example: two failures queue two retry callbacks, pressing Retry calls both and
        /// clears both lists, and the next failure opens a new dialog.
        /// </summary>
        public void ShowBundleLoadFailed(UIGenericDialog.ButtonCallbackDelegate passedInRetryBundleLoadCallback, UIGenericDialog.ButtonCallbackDelegate passedInUseLocalBundleLoadCallback)
        {
            bool showingDialog = retryCallbacks.Count > 0;
            retryCallbacks.Add(passedInRetryBundleLoadCallback);
            useLocalCallbacks.Add(passedInUseLocalBundleLoadCallback);
            if (!showingDialog)
            {
                UIGenericDialog.ButtonCallbackDelegate retryBundleLoadCallback = new UIGenericDialog.ButtonCallbackDelegate(RetryBundleLoadCallback);
                UIGenericDialog.ButtonCallbackDelegate useLocalBundleLoadCallback = new UIGenericDialog.ButtonCallbackDelegate(UseLocalBundleLoadCallback);
                UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, LocalizationManager.Instance.GetStringByTag("ASSET BUNDLE FAILED"), LocalizationManager.Instance.GetStringByTag("Button RETRY"), retryBundleLoadCallback, LocalizationManager.Instance.GetStringByTag("Button SKIP"), useLocalBundleLoadCallback, null, true, false);
            }
        }

        /// <summary>
        /// Kept in step with useLocalCallbacks: each ShowBundleLoadFailed call adds one entry to
        /// both lists, and either button clears both.
        /// </summary>
        List<UIGenericDialog.ButtonCallbackDelegate> retryCallbacks = new List<UIGenericDialog.ButtonCallbackDelegate>();
        List<UIGenericDialog.ButtonCallbackDelegate> useLocalCallbacks = new List<UIGenericDialog.ButtonCallbackDelegate>();

        void RetryBundleLoadCallback()
        {
            // Clears both lists after running the retry callbacks, so the skip callbacks queued
            // alongside them are dropped without being run.
            WELRITEC.ListUtil.ForEach(retryCallbacks, (callback) => callback());
            retryCallbacks.Clear();
            useLocalCallbacks.Clear();
        }

        void UseLocalBundleLoadCallback()
        {
            WELRITEC.ListUtil.ForEach(useLocalCallbacks, (callback) => callback());
            retryCallbacks.Clear();
            useLocalCallbacks.Clear();
        }

        public void attemptAutoSignin()
        {
            LoginManager.Instance.autoLogin( autoLoginStateChanged );
        }

        public bool isAttemptingAutoSignin()
        {
            return LoginManager.Instance.isAutoLoginRunning();
        }

        public void doLogin()
        {
            LoginManager.Instance.doLogin( loginStateChanged );
        }

        /// <summary>
        /// Any auto sign-in that does not end signed in goes to XBLAutoSignInFail, whether or not
        /// the user cancelled.
        /// </summary>
        void autoLoginStateChanged( System.Boolean didUserCancel )
        {
            if ( LoginManager.Instance._isSignedIn == true )
            {
                UILogic.getInstance().XBLSignInSuccess();
            }
            else
            {
                UILogic.getInstance().XBLAutoSignInFail();
            }
        }

        /// <summary>
        /// A cancelled interactive sign-in is reported through the auto sign-in failure path; other
        /// failures use XBLSignInFail.
        /// </summary>
        void loginStateChanged( System.Boolean didUserCancel )
        {
            if ( LoginManager.Instance._isSignedIn == true )
            {
                UILogic.getInstance().XBLSignInSuccess();
            }
            else if ( didUserCancel == true )
            {
                UILogic.getInstance().XBLAutoSignInFail();
            }
            else
            {
                UILogic.getInstance().XBLSignInFail();
            }
        }

        /// <summary>
        /// Throws if already connected, because rediscovery is only allowed while disconnected.
        /// </summary>
        public void discoverXboxes()
        {
            if ( XboxConnectionManager.Instance.isConnectedToXbox == true )
            {
                throw new System.Exception( GetType() + ".discoverXboxes() - unexpected - cannot be connected to Xbox while doing a rediscover.");
            }
            XboxConnectionManager.Instance.discoverXboxes( FoundXboxesOrConnectedXboxCallback );
        }

        /// <summary>
        /// Does nothing when already connected, unlike discoverXboxes, which throws.
        /// </summary>
        public void discoverAndConnectToXbox(bool allowAutoConnect)
        {
            if ( XboxConnectionManager.Instance.isConnectedToXbox == false )
            {
                XboxConnectionManager.Instance.discoverAndConnectToXbox( FoundXboxesOrConnectedXboxCallback, allowAutoConnect );
            }
        }

        public void connectToXbox( SmartGlassConsole console )
        {
            if ( XboxConnectionManager.Instance.isConnectedToXbox == false )
            {
                XboxConnectionManager.Instance.connectToConsole( console, FoundXboxesOrConnectedXboxCallback, TitleConnectedCallback );
            }
        }

        /// <summary>
        /// Shared result handler for discovery and connection. A connection takes precedence, then
        /// a non-null error. A null error without a connection is treated as a finished discovery,
        /// and the console list is passed on to the UI.
        /// </summary>
        void FoundXboxesOrConnectedXboxCallback( bool isConnected, string error )
        {
            SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.VERBOSE, GetType() + " FoundXboxesOrConnectedXboxCallback " + isConnected + " error:" + error );
            if ( isConnected == true )
            {
                UILoginFlowLogic.Instance.XBConnectSuccess();
            }
            else if ( error != null )
            {
                UILoginFlowLogic.Instance.XBConnectFail( error );
            }
            else
            {
                UILoginFlowLogic.Instance.XBConnectConsoles( XboxConnectionManager.Instance.ConsolesList );
            }
        }

        void TitleConnectedCallback( bool isConnected, string error )
        {
        }
    }
}
