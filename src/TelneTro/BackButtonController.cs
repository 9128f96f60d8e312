using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelneTro
{
  /// <summary>
  /// Singleton that maps the device Back button onto whichever dialog, panel or menu is showing.
  /// The dialog list is captured once, when Instance is first read.
  /// </summary>
  public class BackButtonController : System.Object
  {
    // Set while a back press is waiting for bundles to finish loading
    private bool m_isBackButtonScheduled = false;

    private List<GameObject> m_dialogsThatCanBeBackedOut;

    private BackButtonController()
    {
      // We will get false-positives with FindObjectOfType<UIBtnBack>() or FindObjectOfType<UIBtnCloseDialog>() due to prefab instances like the AttachmentWindow in the game.
      m_dialogsThatCanBeBackedOut = new List<GameObject>();
      // GameObject.Find only sees active objects, so these must be active when the singleton is
      // first created. On phone builds the armory windows are added too. BuildInfo reports phone
      // until SetPhoneOrTabletBuild has run.
      m_dialogsThatCanBeBackedOut.Add(GameObject.Find("ChallengeUnlockDialog"));
      if (BuildInfo.IsPhoneBuild())
      {
        m_dialogsThatCanBeBackedOut.Add( GameObject.Find("AttachmentWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("ModificationDialog"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/AntiTitanWeaponWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/GearWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/MainWeaponWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/OrdinanceWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/SidearmWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("PilotsPanelRT/WindowGroup/SpecialAbilityWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("TitansPanelRT/WindowGroup/CoreAbilityWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("TitansPanelRT/WindowGroup/GearWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("TitansPanelRT/WindowGroup/MainWeaponWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("TitansPanelRT/WindowGroup/OrdinanceWindow"));
        m_dialogsThatCanBeBackedOut.Add(GameObject.Find("TitansPanelRT/WindowGroup/SpecialAbilityWindow"));
      } 
    }

    ///
    /// Singleton Stuff
    ///
    private static BackButtonController sController = null;
    public static BackButtonController Instance
    {
      get
      {
        if(BackButtonController.sController == null)
        {
          sController = new BackButtonController();
        }
        return BackButtonController.sController;
      }
    }


    /// <summary>
    /// Reading Instance here forces the constructor to run, so the dialog list is captured at the
    /// moment the caller chooses.
    /// </summary>
    public void Init()
    {
      //do nothing, just here to aid the singleton init
    }



    /// <summary>
    /// Invokes the navigational Back Button behavior on the currently displayed UIPanel/UIPanelManager or UIDialog
    /// </summary>
    public void DoBackPress(bool allowQuitApplication = true)
    {
      // Only one delayed retry is pending at a time. Presses that arrive meanwhile are dropped,
      // not queued.
      if (m_isBackButtonScheduled)
      {
        return;
      }

      // While a generic dialog is up, Back does nothing.
      if (UIGenericDialog.Instance.IsShowingDialog())
      {
        return;
      }

      // On low-quality devices Back waits for bundle loading. It retries every 0.1 s until
      // LoadingCount reaches 0.
      if(DeviceQualityController.Instance.CrrentQualityLevel == DeviceQualityController.QualityLevel.Low &&
        FFAssetLoader.Instance.LoadingCount > 0)
      {
        SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "Wait For Bundles: LoadingCount " + FFAssetLoader.Instance.LoadingCount );

        m_isBackButtonScheduled = true;
        BrimeVo.Invoker.Instance.AddForInvokeLater(0.1f, delegate()
          {
            // Cleared before calling again, so the retry is not rejected by the guard at the top.
            m_isBackButtonScheduled = false;
            DoBackPress(allowQuitApplication);
          });

        return;
      }
 
      bool handled = false;

      foreach (GameObject obj in m_dialogsThatCanBeBackedOut)
      {
        if(obj != null && obj.activeInHierarchy)
        {
          // Any active registered object triggers the same response: dismiss the unlock dialog if
          // it is found, and on phones close all three armory windows. This assumes the dialog's
          // parent carries a UIPanelManager.
          GameObject challengeUnlockDialog = GameObject.Find("ChallengeUnlockDialog");
          if (challengeUnlockDialog != null)
          {
            UIPanelManager panel = challengeUnlockDialog.transform.parent.GetComponent<UIPanelManager>();
            panel.Dismiss();

          }

          if (BuildInfo.IsPhoneBuild())
          {
            UIWeaponsArmoryLogic weaponArmory = GameObject.FindObjectOfType<UIWeaponsArmoryLogic>();
            if (weaponArmory != null)
            {
              weaponArmory.CloseComponentWindow(null);
            }
            UIPilotArmoryLogic pilotArmory = GameObject.FindObjectOfType<UIPilotArmoryLogic>();
            if (pilotArmory != null)
            {
              pilotArmory.DismissWindow(null);
            }
            UITitanArmoryLogic titanArmory = GameObject.FindObjectOfType<UITitanArmoryLogic>();
            if (titanArmory != null)
            {
              titanArmory.DismissWindow(null);
            }
          }

          handled = true;
          break;
        }
      }

      // Pressing the back button will invoke a back press for the first UIBtnCloseDialog object currently active in the scene 
      foreach (UIBtnCloseDialog btnCloseDialog in GameObject.FindObjectsOfType(typeof(UIBtnCloseDialog)))
      {
        // This loop runs even when a registered dialog was already handled above, so one press can
        // do both. Only the first qualifying button found is tapped.
        if (btnCloseDialog != null && btnCloseDialog.enabled == true && btnCloseDialog.panelManager != null && btnCloseDialog.panelManager.CurrentPanel != null)
        {
          // A synthetic TAP makes the button behave exactly as if the player had tapped it.
          POINTER_INFO ptr = new POINTER_INFO();
          ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
          btnCloseDialog.OnInput(ptr);
          handled = true;
          break;
        }
      }

      // This is for the rank up reward scoreboard dialog.
      // Pressing the back button will invoke a back press for the ScoreboardBasicBackgroundPanel if it is currently active
      if (!handled)
      {
        GameObject scoreboardGameObject = GameObject.Find("ScoreboardBasicBackgroundPanel");
        if (scoreboardGameObject != null && scoreboardGameObject.activeInHierarchy)
        {
          // transform.Find searches only below the scoreboard panel, by child name.
          GameObject btnBack = scoreboardGameObject.transform.Find("ButtonBack").gameObject;
          if (btnBack != null)
          {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
            btnBack.GetComponent<UIBtnBack>().OnInput(ptr);
            handled = true;
          }
        }
      }

      // This is for the render live map
      // Pressing the back button will invoke a back press for the LiveMapPanel if it is currently active
      if (!handled)
      {
        GameObject liveMapPanel = GameObject.Find("LiveMapPanel");
        if (liveMapPanel != null)
        {
          // Only the first UIPanel component on the object is checked.
          UIPanel uiPanel = liveMapPanel.GetComponents<UIPanel>()[0];
          if (uiPanel != null && uiPanel.enabled == true)
          {
            handled = true;        //Instead of going back to the previous screen, we should close the full screen map
            ArmDeviceSetup.getInstance().resetMapButton();
          }

        }
      }



      // This is the default back-button behavior.  Pressing the back button requests that
      // the UIBtnBack objects currently active in the scene respond to the back press.
      if (!handled)
      {
#pragma warning disable 0618 // FindObjectsOfType is deprecated but this should only happen in the back button case, which occurs very infrequently.
        foreach (UIBtnBack btnBack in GameObject.FindObjectsOfType(typeof(UIBtnBack)))
        {
#pragma warning restore 0618

          // The main-menu back button goes through MainMenuTree instead of a tap. At the top
          // navigation level it is skipped, and the loop carries on to other buttons. This
          // requires an object named UIManager.
          if (btnBack.gameObject.name.Equals("ButtonBackMainMenu"))
          {
            MainMenuTree mainMenuTree = GameObject.Find("UIManager").GetComponent<MainMenuTree>();
            if (mainMenuTree != null && !mainMenuTree.IsAtTopNavigationLevel())
            {
              mainMenuTree.OnMainMenuBackPressed(btnBack);
              handled = true;
              break;
            }
          }
          else if (btnBack.enabled == true && btnBack.panelManager != null && btnBack.panel != null )
          {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
            btnBack.OnInput(ptr);
            handled = true;
            break;
          }
        }
      }
    }
  }
}
