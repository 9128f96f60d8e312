/*
 * Guards the startup download of remote asset bundles. StartupTextureLoaded asks the bundle
 * manager which bundles need downloading and then finishes immediately if there are none or no
 * network; otherwise it shows a dialog. If the total size does not fit in free space, the dialog
 * only allows skipping; otherwise the player chooses between skip and download. Downloads run one
 * bundle at a time, each completion starting the next. Complete turns off further remote downloads
 * and releases every callback queued by RegisterForConfirmedDownloadCallback, after which new
 * registrations run immediately.
 */
using WELRITEC;
using BrimeVo;
using System.Collections.Generic;

namespace TelneTro
{
  public class ConfirmRemoteAssetBundleDownloadController
  {
 
    /// <summary>
    /// True from construction until Complete runs; it decides whether registered callbacks are
    /// queued or called directly.
    /// </summary>
    private bool m_IsConfirmingDownload = true;
    private bool m_IsDownloading;

    public delegate void ConfirmedDownloadCallbackDelegate();
    private List<ConfirmedDownloadCallbackDelegate> m_ConfirmedDownloadCallbacks = new List<ConfirmedDownloadCallbackDelegate>();
    private List<FFBundleInfo> m_bundlesToDownload;

    private ConfirmRemoteAssetBundleDownloadController()
      {
    }

    ///
    /// Singleton Stuff
    ///
    #region Singleton
    private static ConfirmRemoteAssetBundleDownloadController sConfirmRemoteAssetBundleDownloadController = null;
    public static ConfirmRemoteAssetBundleDownloadController Instance
    {
      get
      {
        if (ConfirmRemoteAssetBundleDownloadController.sConfirmRemoteAssetBundleDownloadController == null)
        {
          sConfirmRemoteAssetBundleDownloadController = new ConfirmRemoteAssetBundleDownloadController();
        }
        return ConfirmRemoteAssetBundleDownloadController.sConfirmRemoteAssetBundleDownloadController;
      }
    }
    #endregion

    public bool IsConfirmingDownload
    {
      get
      {
        return this.m_IsConfirmingDownload;
      }
    }

    public bool IsDownloading
    {
      get
      {
        return this.m_IsDownloading;
      }
    }


    public void StartupTextureLoaded()
    {
      CheckBundlesForDownload();
    }

    private void CheckBundlesForDownload()
    {

      m_bundlesToDownload = FFBundleManager.Instance.GetBundleInfosForBundlesThatRequireDownload( TFConfig.ASSETBUNDLE_URL );

      if (m_bundlesToDownload == null || m_bundlesToDownload.Count == 0 || !XboxConnectionManager.Instance.HasNetworkConnection())
      {
        Complete();
      }
      else
      {
        long dlSize = 0;

        // On low quality the reduced-size figure of each bundle is summed, since those are the
        // variants that will be fetched.
        foreach (FFBundleInfo info in this.m_bundlesToDownload)
        {
          // on Low qualty, download reduced assets
          if(FFBundleManager.BundleQuality == "_low")
            dlSize += info.m_sizeLow;
          else
            dlSize += info.m_size;
        }

        // Integer division rounds down, and a result of 0 is raised to 1; for example, 500 KB
        // shows as 1 MB and 3,500,000 bytes shows as 3 MB. The free-space check below still uses
        // the exact byte count.
        long dlSizeInMB = dlSize / (1024L * 1024L);
        if(dlSizeInMB == 0)
        {
          dlSizeInMB = 1;
        }

        long availableSize = SmartGlassController.DeviceFreeBytes();

        SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.INFO, "Free Space On Device " + availableSize + " bytes");

        if (dlSize >= availableSize)
        {
          UIGenericDialog.Instance.ShowDialog(
            UIGenericDialog.Instance.uiDialogPanelManager,
            UIGenericDialog.DialogLayout.SingleTextSingleButton,
            string.Format(LocalizationManager.Instance.GetStringByTag("NOT ENOUGH SPACE FOR ASSET DOWNLOAD"), dlSizeInMB),
            true, 
            LocalizationManager.Instance.GetStringByTag("OK"),
            SkipDownload, 
            null, null, null, 
            true, false, "ERROR", "ERROR"); ;
        }
        else
        {
          UIGenericDialog.Instance.ShowDialog(
            UIGenericDialog.Instance.uiDialogPanelManager,
            UIGenericDialog.DialogLayout.SingleTextDualButton,
            string.Format(LocalizationManager.Instance.GetStringByTag("CONFIRM ASSET DOWNLOAD"), dlSizeInMB),
            true, 
            LocalizationManager.Instance.GetStringByTag("Button SKIP"), 
            SkipDownload, 
            LocalizationManager.Instance.GetStringByTag("Button DOWNLOAD"), 
            DownloadBundles, 
            null, 
            true, false, "ERROR", "ERROR"
            );
        }
      }

      
    }
    

    private void SkipDownload()
    {
      Complete();
    }


    /// <summary>
    /// Takes bundles off the front of the list one per call, so the list shrinks until it is empty
    /// and Complete runs.
    /// </summary>
    private void DownloadBundles()
    {
      m_IsDownloading = true;

      if (this.m_bundlesToDownload.Count > 0)
      {
        FFBundleInfo bundleInfo = this.m_bundlesToDownload[0];
        this.m_bundlesToDownload.RemoveAt(0);
        // The same handler serves as both the success and the failure callback, so a failed bundle
        // does not stop the remaining downloads.
        FFBundleManager.Instance.LoadBundle(
          TFConfig.ASSETBUNDLE_URL,
          bundleInfo.m_bundleName,
          RemoteBundleProcessed,
          RemoteBundleProcessed
          );
      }
      else
      {
        Complete();
      }
    }

    /// <summary>
    /// Unloads a bundle that arrived, then starts the next download in the sequence.
    /// </summary>
    private void RemoteBundleProcessed (string bundleName, UnityEngine.AssetBundle bundle)
    {
			//To save memory we unload the bundle right after download
			//the bundle will be reloaded when needed later
			if (bundle != null)
			{
				FFBundleManager.Instance.UnloadBundle(bundleName, true);
			}

      DownloadBundles();
    }

    #region PubSub

    /// <summary>
    /// Callbacks added before Complete are held and run once when it finishes; later registrations
    /// run at once.
    /// </summary>
    public void RegisterForConfirmedDownloadCallback(ConfirmedDownloadCallbackDelegate callback)
    {
      if (this.m_IsConfirmingDownload)
      {
        this.m_ConfirmedDownloadCallbacks.Add(callback);
      }
      else
      {
        callback();
      }
    }
    #endregion

    /// <summary>
    /// Also reached on the skip path and when nothing needs downloading, so callers waiting on
    /// confirmation are always released from one place.
    /// </summary>
    private void Complete()
    {
      FFBundleManager.AllowRemoteAssetDownloads = false;
      this.m_bundlesToDownload = null;
      this.m_IsConfirmingDownload = false;
      this.m_IsDownloading = false;
      WELRITEC.ListUtil.ForEach<ConfirmedDownloadCallbackDelegate>(this.m_ConfirmedDownloadCallbacks, ( callback ) => { callback(); });
      // The list is dropped after its callbacks run; RegisterForConfirmedDownloadCallback never
      // adds to it again, because the confirming flag is already false.
      this.m_ConfirmedDownloadCallbacks = null;
    }


  }
}
