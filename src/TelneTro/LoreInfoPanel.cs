/*
 * Displays one lore entry (story, character, titan chassis or game mode) in a reusable panel,
 * building tablet or phone layout groups once in Awake and refilling text, images, breadcrumbs and
 * background on every ShowData call. ShowData picks a layout from the data's runtime type and
 * fills labels by GameObject name. It then asks FFBundleManager for the entry's image and icon
 * bundles, and the success callbacks apply textures only if the bundle name still matches the
 * latest request. Each loaded bundle is kept alive by a child tracker GameObject, which is
 * replaced on the next load and destroyed when the panel is dismissed. Previous/next buttons
 * re-enter ShowData with neighbouring items, and a short delay defers background changes during
 * rapid clicking.
 */
using UnityEngine;
using System.Text;
using WELRITEC;
using System;

namespace TelneTro
{
  public class LoreInfoPanel : FFSUIPanel
  {
    /// <summary>
    /// Minimum gap in seconds, measured with Time.time, between two background image changes; a
    /// change requested sooner is parked in m_bgImageToLoad and applied by Update.
    /// </summary>
    const float BUTTON_JAM_DELAY = 0.5f;

    // Need breadcrumb previous positions only on tablet
    public float m_PreviousCharacterXPos = -3.5f;
    public float m_NextCharacterXPos = 3.5f;
    public float m_PreviousTitanXPos = -3.1f;
    public float m_NextTitanXPos = 3.1f;
    public float m_PreviousNonTitanXPos = -5.31f;
    public float m_NextNonTitanXPos = 5.31f;

    public float m_xPosCharacterNameAndButton = -3.6777f;
    public float m_yPosCharacterNameAndButton = 2.6f;
    public float m_xPosTitanNameAndButton     = -4.795f;
    public float m_yPosTitanNameAndButton     = 2f;

    public float m_tabletLoreNameWidth = 10.2f;

    // We don't want to reset the data if we are reusing these same panels
    private string m_previousNavPath = string.Empty;

    // Prefabs we should load for tablet or phone
    public GameObject m_GameModePrefabTablet;
    public GameObject m_GameModePrefabPhone;
    public GameObject m_StoryPrefabTablet;
    public GameObject m_StoryPrefabPhone;
    public GameObject m_CharacterPrefabTablet;
    public GameObject m_CharacterPrefabPhone;
    public GameObject m_TitanPrefabTablet;
    public GameObject m_TitanPrefabPhone;

    public float m_TitanNameXPos;
    public float m_CharacterNameXPos;
    public float m_NonTitanNameXPos;

    /// <summary>
    /// Asset name looked up inside the loaded lore bundle; OnLoadSuccess and the failure log both
    /// read it, so it must be set before the load starts.
    /// </summary>
    private string m_imagePath;
    /// <summary>
    /// Child GameObject whose reference keeps the current lore image bundle loaded; destroying it
    /// through UnloadBundle releases that hold.
    /// </summary>
    private GameObject m_bundleRefTracker;
    private GameObject m_gameModeBundleRefTracker;
    /// <summary>
    /// Name of the most recently requested lore image bundle; load callbacks compare against it so
    /// a late result for an earlier item is dropped.
    /// </summary>
    private string m_currentlyLoadingBundle;
    private string m_currentlyLoadingGameIconBundle;
    /// <summary>
    /// Time.time of the last ShowData background request, compared with BUTTON_JAM_DELAY here and
    /// in Update.
    /// </summary>
    private float m_timeOfLastBgLoad;
    /// <summary>
    /// Background deferred by a rapid click; null means nothing is pending.
    /// </summary>
    private string m_bgImageToLoad;
    private UIBtnChangePanel m_backButton;
    private GameObject m_GameModeGroup;
    private GameObject m_StoryTextGroup;
    private GameObject m_CharacterTextGroup;
    private GameObject m_TitanTextGroup;
    private UIScrollList m_GameModeScrollList;
    private GameObject m_LoreImage;
    private GameObject m_LoreNameText;
    private GameObject m_CharacterImagePhone;    // Specific image for phone characters lore
    private GameObject m_GameModeIcon;
    private UIStateToggleBtn m_ScrollingLoreImage; // Phone uses this for STORY
    private GameObject m_CharacterBottomGradient;

    private UIBtnChangePanel m_previousButton;
    private UIBtnChangePanel m_nextButton;

    private TelneTroUniverseObject m_Data;


    /// <summary>
    /// Instantiates the layout prefabs for the current device class and parents each one under its
    /// named placeholder child. It caches every child the later methods use, so ShowData must not
    /// run before Awake.
    /// </summary>
    void Awake()
    {
      DismissTransitionStartDelegate = OnDismissTransitionStart;
      DismissTransitionEndDelegate = OnDismissTransitionEnd;

      this.GetTransition( UIPanelManager.SHOW_MODE.BringInForward ).AddTransitionStartDelegate( BringInDelegate );

      m_backButton = transform.Find( "ButtonBack" ).GetComponent<UIBtnChangePanel>();

      if( BuildInfo.IsTabletBuild() )
      {
        m_GameModeGroup = GameObject.Instantiate( m_GameModePrefabTablet ) as GameObject;
        m_StoryTextGroup = GameObject.Instantiate( m_StoryPrefabTablet ) as GameObject;
        m_CharacterTextGroup = GameObject.Instantiate( m_CharacterPrefabTablet ) as GameObject;
        m_TitanTextGroup = GameObject.Instantiate( m_TitanPrefabTablet ) as GameObject;
      }
      else
      {
        m_GameModeGroup = GameObject.Instantiate( m_GameModePrefabPhone ) as GameObject;
        m_StoryTextGroup = GameObject.Instantiate( m_StoryPrefabPhone ) as GameObject;
        m_CharacterTextGroup = GameObject.Instantiate( m_CharacterPrefabPhone ) as GameObject;
        m_TitanTextGroup = GameObject.Instantiate( m_TitanPrefabPhone ) as GameObject;
      }

      // Reparenting keeps the world position, so localPosition is zeroed right after to seat each
      // group exactly on its placeholder.
      m_GameModeGroup.transform.parent = this.transform.Find( "GameModeGroup");
      m_GameModeGroup.transform.localPosition = Vector3.zero;
      m_GameModeScrollList = m_GameModeGroup.transform.Find("GameModeScrollList" ).GetComponent<UIScrollList>();
      // Automatic repositioning is turned off here and in ShowData because ShowData resets the
      // scroll position and repositions the list itself.
      m_GameModeScrollList.repositionOnEnable = false;
      m_GameModeIcon = m_GameModeGroup.transform.FindChild( "GameModeIcon" ).gameObject;

      m_StoryTextGroup.transform.parent = this.transform.Find( "StoryTextGroup");
      m_StoryTextGroup.transform.localPosition = Vector3.zero;

      m_CharacterTextGroup.transform.parent = this.transform.Find( "CharacterTextGroup");
      m_CharacterTextGroup.transform.localPosition = Vector3.zero;

      m_TitanTextGroup.transform.parent = this.transform.Find( "TitanTextGroup");
      m_TitanTextGroup.transform.localPosition = Vector3.zero;

      m_LoreImage = transform.FindChild( "LoreImage" ).gameObject;
      m_CharacterImagePhone = transform.FindChild( "CharacterImage" ).gameObject;
      m_CharacterBottomGradient = transform.FindChild( "GradientBottom" ).gameObject;
      // GameObject.Find searches the whole scene rather than this panel's children, so these names
      // must be unique among active objects.
      m_previousButton = GameObject.Find( "ButtonPreviousLore" ).GetComponent<UIBtnChangePanel>();
      m_nextButton = GameObject.Find( "ButtonNextLore" ).GetComponent<UIBtnChangePanel>();
      m_LoreNameText = GameObject.Find( "LoreName" );
    }


    /// <summary>
    /// Runs at the start of the bring-in transition. It hides all image targets until a new load
    /// finishes and clears the breadcrumb cache so the next ShowData rebuilds it.
    /// </summary>
    void BringInDelegate( EZTransition transition )
    {
      m_CharacterImagePhone.SetActive( false );
      m_LoreImage.SetActive( false );
      m_GameModeIcon.SetActive( false );
      m_previousNavPath = string.Empty;

      // GetComponentsInChildren without the include-inactive flag sees only active objects; if no
      // match is found, the field keeps any earlier reference.
      UIStateToggleBtn[] toggleButtons = GetComponentsInChildren<UIStateToggleBtn>();
      foreach( UIStateToggleBtn toggleButton in toggleButtons )
      {
        if ( toggleButton.gameObject.name.Equals("ScrollingLoreImage") )
        {
          m_ScrollingLoreImage = toggleButton;
          break;
        }
      }

      if( m_ScrollingLoreImage != null )
      {
        m_ScrollingLoreImage.gameObject.SetActive( false );
      }
    }

    /// <summary>
    /// Shortcut for a non-campaign entry that returns to "LiveRootPanel" and pushes its background
    /// image.
    /// </summary>
    public void ShowData( TelneTroUniverseObject data, string textureBundleName )
    {
      this.ShowData( data, false, textureBundleName, "LiveRootPanel" );
    }


    /// <summary>
    /// Same as the full overload, with the background always pushed onto the background stack.
    /// </summary>
    public void ShowData( TelneTroUniverseObject data, bool isCampaignMap, string textureBundleName, string returnPanelName )
    {
      this.ShowData( data, isCampaignMap, textureBundleName, returnPanelName, true );
    }


    /// <summary>
    /// Fills the panel for one entry. It activates one layout group, positions the header on
    /// tablet, sets labels, updates breadcrumbs and title when they change, starts image loads,
    /// sets the background, and rebinds previous/next to this entry's neighbours.
    /// </summary>
    public void ShowData( TelneTroUniverseObject data, bool isCampaignMap, string textureBundleName, string returnPanelName, bool pushBgImg )
    {
      m_Data = data;
      UIScrollList scrollList = null;

      // Exactly one of the four groups is left active; unknown data types fall into STORY through
      // GetPanelTypeFromDataType.
      switch( GetPanelTypeFromDataType( m_Data ) )
      {
        case LorePanelType.CHARACTER:
          m_StoryTextGroup.SetActive( false );
          m_CharacterTextGroup.SetActive( true );
          m_GameModeGroup.SetActive( false );
          m_TitanTextGroup.SetActive( false );

          scrollList = m_CharacterTextGroup.transform.FindChild( "LoreScrollList" ).GetComponent<UIScrollList>();
          scrollList.repositionOnEnable = false;
          break;

        case LorePanelType.TITAN:
          m_StoryTextGroup.SetActive( false );
          m_CharacterTextGroup.SetActive( false );
          m_GameModeGroup.SetActive( false );
          m_TitanTextGroup.SetActive( true );

          scrollList = m_TitanTextGroup.transform.FindChild( "LoreScrollList" ).GetComponent<UIScrollList>();
          break;

        case LorePanelType.GAME_MODE:
          m_StoryTextGroup.SetActive( false );
          m_CharacterTextGroup.SetActive( false );
          m_GameModeGroup.SetActive( true );
          m_TitanTextGroup.SetActive( false );

          // The cast holds because GAME_MODE is returned only for GameMode data. The icon bundle
          // is named from its id, for example id 3 gives "GameMode_3".
          string iconBundleName = "GameMode_" + ((GameMode)m_Data).dataId;
          // A different icon bundle still downloading from an earlier item is unloaded before the
          // new request replaces the name that callbacks check.
          if ( m_currentlyLoadingGameIconBundle != null && m_currentlyLoadingGameIconBundle != iconBundleName && FFBundleManager.Instance.IsBundleLoading( m_currentlyLoadingGameIconBundle ) )
          {
            FFBundleManager.Instance.UnloadBundle( m_currentlyLoadingGameIconBundle, true );
          }
          m_currentlyLoadingGameIconBundle = iconBundleName;
          FFBundleManager.Instance.LoadBundle( TFConfig.ASSETBUNDLE_URL, m_currentlyLoadingGameIconBundle, new FFBundleManager.BundleLoaderCallback( OnGameModeIconLoadSuccess ), new FFBundleManager.BundleLoaderCallback( OnGameModeIconLoadFail ) );
          scrollList = m_GameModeGroup.transform.FindChild( "GameModeScrollList" ).GetComponent<UIScrollList>();
          break;

        case LorePanelType.STORY:
        default:
          m_StoryTextGroup.SetActive( true );
          m_CharacterTextGroup.SetActive( false );
          m_GameModeGroup.SetActive( false );
          m_TitanTextGroup.SetActive( false );

          scrollList = m_StoryTextGroup.transform.FindChild( "LoreScrollList" ).GetComponent<UIScrollList>();
          break;
      }

      scrollList.repositionOnEnable = false;

      // --- Shift the position of the breadcrumbs to line up with the center of each item on tablet
      if( BuildInfo.IsTabletBuild() )
      {
        Transform nameAndButton = transform.Find( "NameAndButtons" );
        Vector3 nameAndButtonPos   = nameAndButton.localPosition;
        Vector3 previousButtonPos  = m_previousButton.transform.localPosition;
        Vector3 nextButtonPos      = m_nextButton.transform.localPosition;
        Vector3 loreNameTextPos    = m_LoreNameText.transform.localPosition;
        switch( GetPanelTypeFromDataType( m_Data ) )
        {
          case LorePanelType.CHARACTER:
            nameAndButtonPos.x  = m_xPosCharacterNameAndButton;
            nameAndButtonPos.y  = m_yPosCharacterNameAndButton;
            previousButtonPos.x = m_PreviousCharacterXPos;
            nextButtonPos.x     = m_NextCharacterXPos;
            loreNameTextPos.x   = m_CharacterNameXPos;
            break;

          case LorePanelType.TITAN:
            nameAndButtonPos.x  = m_xPosTitanNameAndButton;
            nameAndButtonPos.y  = m_yPosTitanNameAndButton;
            previousButtonPos.x = m_PreviousTitanXPos;
            nextButtonPos.x     = m_NextTitanXPos;
            loreNameTextPos.x   = m_TitanNameXPos;
            break;

          default:
            nameAndButtonPos.x  = 0;
            nameAndButtonPos.y  = 0;
            previousButtonPos.x = m_PreviousNonTitanXPos;
            nextButtonPos.x     = m_NextNonTitanXPos;
            loreNameTextPos.x   = m_NonTitanNameXPos;
            break;
        }

        nameAndButton.localPosition = nameAndButtonPos;
        m_previousButton.transform.localPosition = previousButtonPos;

        m_LoreNameText.transform.localPosition = loreNameTextPos;
        m_LoreNameText.GetComponent<LocalizedSpriteText>().maxWidth = m_tabletLoreNameWidth;

        m_nextButton.transform.localPosition = nextButtonPos;
      }
      else
      {
          // On phone, only character entries show the bottom gradient; every other type hides it.
          switch( GetPanelTypeFromDataType( m_Data ) )
          {
            case LorePanelType.CHARACTER:
              m_CharacterBottomGradient.SetActive( true );
              break;

            case LorePanelType.TITAN:
            default:
              m_CharacterBottomGradient.SetActive( false );
              break;

          }
      }
      // --- End code to shift the breadcrumbs on tablet

      m_backButton.panel = returnPanelName;
      // These flags are also captured by the previous/next lambdas below, so navigation keeps the
      // campaign or classic mode of the entry first shown.
      bool isMap   = m_Data is Map;
      bool isGameMode = m_Data is GameMode;
      bool isTitan = m_Data is TitanChassis;


      LocalizedSpriteText[] labels = GetComponentsInChildren<LocalizedSpriteText>();
      foreach( LocalizedSpriteText label in labels )
      {
        // Labels are matched by GameObject name; a map's description depends on isCampaignMap,
        // while all other types use the shared description.
        if ( label.gameObject.name.Equals("Description") )
        {
          if (isMap)
          {
            string mapDescription = isCampaignMap ? ((Map)m_Data).loreCampaignDescription : ((Map)m_Data).loreClassicDescription;
            label.SetLocalizedTextAndTag( mapDescription );
          }
          else
          {
            label.SetLocalizedTextAndTag( m_Data.description );
          }
        }
        else if ( label.gameObject.name.Equals("LoreName") )
        {
          string loreName;
          if (isMap)
          {
            // Classic maps and all non-map data use the plain name; only campaign maps use
            // loreCampaignName.
            loreName = isCampaignMap ? ((Map)m_Data).loreCampaignName : m_Data.name;
          }
          else
          {
            loreName = m_Data.name;
          }
          // Game mode labels are filled only for GameMode data; otherwise they keep whatever text
          // they already had.
          label.SetLocalizedTextAndTag( CleanOffDoubleQuotes( loreName ) );
        }
        else if ( label.gameObject.name.Equals("GameModeDescription") && isGameMode )
        {
          label.SetLocalizedTextAndTag( m_Data.description );
        }
        else if ( label.gameObject.name.Equals("GameModeName") && isGameMode )
        {
          label.SetLocalizedTextAndTag( m_Data.name );
        }
      }

      // The list is returned to the top and rebuilt explicitly because repositionOnEnable was
      // disabled.
      scrollList.ScrollPosition = 0;
      scrollList.RepositionItems();
      EZGuiUtils.ForceScrollListUpdate( scrollList );

      // The breadcrumb string is localized, so a language change also counts as different. The
      // controller is handed the method itself rather than the string.
      if( !m_previousNavPath.Equals( BuildNavPath( m_Data, isCampaignMap ) ) )
      {
        m_previousNavPath = isCampaignMap ? CampaignNavPathForCurrentLanguage() : ClassicNavPathForCurrentLanguage();
        if( isCampaignMap )
        {
          UINavigationPathController.Instance.SetNavPathAndShow( CampaignNavPathForCurrentLanguage, true );
        }
        else
        {
          UINavigationPathController.Instance.SetNavPathAndShow( ClassicNavPathForCurrentLanguage, true );
        }
        UITitleController.Instance.SetTitleAndShow( LoreLocalizeTag( m_Data, isCampaignMap ), true );
      }

      // Game modes and titans get no lore image load here. On tablet, only maps load one; on
      // phone, every other type does.
      if ( isGameMode || isTitan )
      {
        m_GameModeIcon.SetActive( false );
      }
      else if ( BuildInfo.IsTabletBuild() == false || isMap == true )
      {
        // Builds the asset name with suffixes. For example, image "x" on a phone campaign map
        // becomes "x_phone_campaign", and the same map classic on tablet stays "x".
        m_imagePath  = m_Data.image + (isMap && BuildInfo.IsPhoneBuild() ? "_phone" : string.Empty);
        m_imagePath += isCampaignMap ? "_campaign" : string.Empty;

        // A new 16 by 7 solid grey texture is placed on all three image renderers as a
        // placeholder, so the previous entry's picture cannot show while the new bundle loads.
        Texture2D greyTexture = new Texture2D( 16, 7 );
        Color[] colors = greyTexture.GetPixels();
        for( var i = 0; i < colors.Length; i++ )
        {
          colors[ i ] = Color.grey;
        }
        greyTexture.SetPixels( colors );
        greyTexture.Apply();

        if( m_LoreImage != null )
          m_LoreImage.renderer.material.mainTexture = greyTexture;
        if( m_ScrollingLoreImage != null )
          m_ScrollingLoreImage.renderer.material.mainTexture = greyTexture;
        if( m_CharacterImagePhone != null )
          m_CharacterImagePhone.renderer.material.mainTexture  = greyTexture ;

        if ( !String.IsNullOrEmpty( m_imagePath ) )
        {
          // Hide the images until we have them
          if ( m_LoreImage != null )
            m_LoreImage.SetActive( false );
          if ( m_ScrollingLoreImage != null )
            m_ScrollingLoreImage.gameObject.SetActive( false );
          if ( m_CharacterImagePhone != null )
            m_CharacterImagePhone.SetActive( false );

          StartSpinner();
          // The base bundle name gets the image name appended for maps, tech and gameplay tips;
          // other types use textureBundleName as given.
          string bundleName = textureBundleName + (isMap || m_Data is Tech || m_Data is GameplayTip ? m_Data.image : string.Empty) + (isGameMode ? m_Data.dataId : string.Empty);
          // As with the icon, an in-flight load of a different bundle is cancelled before
          // m_currentlyLoadingBundle is overwritten.
          if ( m_currentlyLoadingBundle != null && m_currentlyLoadingBundle != bundleName && FFBundleManager.Instance.IsBundleLoading( m_currentlyLoadingBundle ) )
          {
            FFBundleManager.Instance.UnloadBundle( m_currentlyLoadingBundle, true );
          }

          m_currentlyLoadingBundle = bundleName;
          FFBundleManager.Instance.LoadBundle( TFConfig.ASSETBUNDLE_URL, m_currentlyLoadingBundle, new FFBundleManager.BundleLoaderCallback( OnLoadSuccess ), new FFBundleManager.BundleLoaderCallback( OnLoadFail ) );
        }
        else
        {
          StopSpinner();
        }
      }

      // A background is used only when the entry has a non-empty bgImage and the build is tablet
      // or the entry is a game mode or titan; otherwise null is passed.
      string newBgImage = (m_Data.bgImage != null && m_Data.bgImage.Length > 0 && (BuildInfo.IsTabletBuild() || isGameMode || isTitan)) ? m_Data.bgImage : null;

      // For example, clicks at t=10.0 and t=10.3 behave differently. The first applies at once;
      // the second pushes null and parks its image, which Update applies once Time.time passes
      // 10.8.
      if ( Time.time - m_timeOfLastBgLoad > BUTTON_JAM_DELAY )
      {
        BackgroundUILogic.Instance.UseBgImage( newBgImage, pushBgImg, false, false, true );
      }
      else
      {
        m_bgImageToLoad = newBgImage;
        BackgroundUILogic.Instance.UseBgImage( null, pushBgImg, false, false, true );
      }
      m_timeOfLastBgLoad = Time.time;

      // The handler reads m_Data when clicked, not when bound. In campaign map mode, it keeps
      // stepping back past maps with no campaign description. It passes pushBgImg false so
      // stepping through items does not stack more backgrounds.
      m_previousButton.SetValueChangedDelegate ( (IUIObject x ) => 
          {
            TelneTroUniverseObject prevItem = UniverseDataManager.Instance.GetPreviousItem( m_Data );
            while ( isMap && isCampaignMap && ( ((Map)prevItem).loreCampaignDescription == null || ((Map)prevItem).loreCampaignDescription.Length <= 0 ) )
            {
                prevItem = UniverseDataManager.Instance.GetPreviousItem( prevItem );
            }
            ShowData( prevItem, isCampaignMap, textureBundleName, returnPanelName, false );
          } );

      // Mirror of the previous handler using GetNextItem, with the same campaign-description skip
      // and pushBgImg false.
      m_nextButton.SetValueChangedDelegate ( (IUIObject x ) => { 
            TelneTroUniverseObject nextItem = UniverseDataManager.Instance.GetNextItem( m_Data );
            while ( isMap && isCampaignMap && ( ((Map)nextItem).loreCampaignDescription == null || ((Map)nextItem).loreCampaignDescription.Length <= 0 ) )
            {
                nextItem = UniverseDataManager.Instance.GetNextItem( nextItem );
            }
            ShowData( nextItem, isCampaignMap, textureBundleName, returnPanelName, false );
          } );
    }

    /// <summary>
    /// Applies a background parked by a rapid click once BUTTON_JAM_DELAY has passed since the last
    /// request, without pushing it, then clears the pending value.
    /// </summary>
    void Update()
    {
      // Prevent button jam from rapid next/prev clicks
      if ( m_bgImageToLoad != null && Time.time - m_timeOfLastBgLoad > BUTTON_JAM_DELAY )
      {
        BackgroundUILogic.Instance.UseBgImage( m_bgImageToLoad, false, false, false, true );
        m_bgImageToLoad = null;
      }
    }

    /// <summary>
    /// Applies the game mode icon only if the panel is still active and this bundle is still the
    /// latest icon request; otherwise the bundle is unloaded at once.
    /// </summary>
    private void OnGameModeIconLoadSuccess( string bundleName, AssetBundle bundle )
    {
      // If we aren't showing lore info anymore, don't need to set our bundle and can unload it now
      if (! gameObject.activeInHierarchy || bundleName != m_currentlyLoadingGameIconBundle )
      {
        FFBundleReferenceTracker.UnloadZeroRefedBundle( bundle );
        return;
      }

      // The tracker takes its reference before the texture is read, so the bundle stays loaded
      // while the icon uses it.
      TrackLoadedGameIconBundle( bundle );

      try
      {
        Texture2D gameModeIconTexture = bundle.Load( "GameModeIcon" ) as Texture2D;
        if( gameModeIconTexture != null )
        {
          m_GameModeIcon.renderer.material.mainTexture = gameModeIconTexture;
          m_GameModeIcon.SetActive( true );
        }
      }
      catch( Exception ex )
      {
        SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.ERROR, "Loading Lore Info for GameModeIcon in bundle " + bundleName + " exception: " + ex );
        // An exception while reading the asset is routed to the failure handler, which only logs.
        OnGameModeIconLoadFail( bundleName, null );
      }
    }

    private void OnGameModeIconLoadFail( string bundleName, AssetBundle bundle )
    {
      SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.ERROR, "Error loading game mode icon from bundle: " + bundleName );
    }


    /// <summary>
    /// Strips a leading double quote from display names; strings of two characters or fewer are
    /// returned unchanged.
    /// </summary>
    private string CleanOffDoubleQuotes ( string str )
    {
        // If the string is too short, can't have double quotes at the beginning and end
        if ( str.Length <= 2 )
            return str;

        // Remove double quotes
        if (str.IndexOf ('\"') == 0) 
            str = str.Substring (1);

        // Drops the final two characters only when the last double quote sits second from the end,
        // as in a name ending with a quote followed by one more character.
        if ( (str.LastIndexOf('\"') == ( str.Length - 2)) )
            str = str.Substring (0, str.Length - 2);

        return str;
    }

    /// <summary>
    /// Places the lore texture once the bundle arrives. A result that is stale or arrives after the
    /// panel went inactive is unloaded instead, mirroring the icon callback.
    /// </summary>
    private void OnLoadSuccess( string bundleName, AssetBundle bundle )
    {
      // If we aren't showing lore info anymore, don't need to set our bundle and can unload it now
      if( !gameObject.activeInHierarchy || m_currentlyLoadingBundle != bundleName )
      {
        FFBundleReferenceTracker.UnloadZeroRefedBundle( bundle );
        return;
      }

      TrackLoadedBundle( bundle );

      try
      {
        Texture2D loreTexture = bundle.Load( m_imagePath ) as Texture2D;

        Transform imageTransform = null;
        // On phone, characters and titans use the close-up image, story entries use the scrolling
        // image, and game mode data uses the plain lore image; tablet always uses the plain lore
        // image.
        if( BuildInfo.IsPhoneBuild() )
        {
          // Characters and titans show in the close up
          if( GetPanelTypeFromDataType( m_Data ) == LorePanelType.CHARACTER || GetPanelTypeFromDataType( m_Data ) == LorePanelType.TITAN )
            imageTransform = m_CharacterImagePhone.transform;
          else if ( GetPanelTypeFromDataType( m_Data ) == LorePanelType.STORY )
          {
            imageTransform = m_ScrollingLoreImage.gameObject.transform;
          }
          else
          {
            imageTransform = m_LoreImage.transform;
          }
        }
        else
        {
          imageTransform = m_LoreImage.transform;
        }

        if( imageTransform != null )
        {
          imageTransform.gameObject.renderer.material.mainTexture  = loreTexture;
          imageTransform.gameObject.SetActive( true );
        }
        return;
      }
      catch( Exception ex )
      {
        SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.ERROR, "Loading Lore Info for " + m_imagePath + " in bundle " + bundleName + " exception: " + ex );
        OnLoadFail( bundleName, null );
        return;
      }
      finally
      {
        // Runs for the success return and the exception path alike; the stale-bundle return above
        // sits outside the try and leaves the spinner as it is.
        StopSpinner();
      }
    }

    private void OnLoadFail( string bundleName, AssetBundle bundle )
    {
      SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.ERROR, "Loading Lore Info for " + m_imagePath + " in bundle " + bundleName + " failed" );
    }

    /// <summary>
    /// At dismissal, any parked background is dropped, and the timer is reset so the next show
    /// applies its background immediately. The background stack is then restored.
    /// </summary>
    private void OnDismissTransitionStart( FFSUIPanel panel )
    {
      m_bgImageToLoad = null;
      m_timeOfLastBgLoad = 0;
      BackgroundUILogic.Instance.PopAndRestoreBgImages();
    }

    /// <summary>
    /// Releases both bundle holds only after the dismiss transition finishes, so images stay
    /// visible while the panel animates out.
    /// </summary>
    private void OnDismissTransitionEnd( FFSUIPanel panel )
    {
      UnloadBundle( m_bundleRefTracker );
      UnloadBundle( m_gameModeBundleRefTracker );
      StopSpinner();
    }

    /// <summary>
    /// Adds the new reference before destroying the old tracker, so the previous bundle is released
    /// only after the replacement is held.
    /// </summary>
    private void TrackLoadedBundle( AssetBundle bundle )
    {
      GameObject toUnload = m_bundleRefTracker;

      m_bundleRefTracker = new GameObject();
      m_bundleRefTracker.transform.parent = transform;
      m_bundleRefTracker.name = "m_bundleRefTracker";
      FFBundleReferenceTracker.AddReference( m_bundleRefTracker, bundle );

      UnloadBundle( toUnload );
    }

    /// <summary>
    /// Destroying the tracker GameObject removes the reference attached to it; a null tracker is
    /// ignored.
    /// </summary>
    private void UnloadBundle( GameObject tracker )
    {
      if ( tracker != null )
      {
        DestroyImmediate( tracker );
      }
    }

    /// <summary>
    /// Same replace-then-release sequence as TrackLoadedBundle, kept separately so icon and lore
    /// image bundles have independent lifetimes.
    /// </summary>
    private void TrackLoadedGameIconBundle( AssetBundle bundle )
    {
      GameObject toUnload = m_gameModeBundleRefTracker;

      m_gameModeBundleRefTracker = new GameObject();
      m_gameModeBundleRefTracker.transform.parent = transform;
      m_gameModeBundleRefTracker.name = "m_gameModeBundleRefTracker";
      FFBundleReferenceTracker.AddReference( m_gameModeBundleRefTracker, bundle );
      UnloadBundle( toUnload );
    }

    /// <summary>
    /// Character entries use their own spinner parent; if the named child does not exist, nothing
    /// happens.
    /// </summary>
    private void StartSpinner( )
    {
      Transform spinnerParentTransform;
      if( m_Data is Character )
      {
        spinnerParentTransform = transform.FindChild( "SpinnerParentCharacter" );
      }
      else
      {
        spinnerParentTransform = transform.FindChild( "SpinnerParent" );
      }

      if( spinnerParentTransform != null )
      {
        spinnerParentTransform.gameObject.SetActive( true );
      }
    }

    /// <summary>
    /// Picks the spinner parent by the current m_Data type, so it must match the type that
    /// StartSpinner saw for the same load.
    /// </summary>
    private void StopSpinner()
    {
      Transform spinnerParentTransform;
      if( m_Data is Character )
      {
        spinnerParentTransform = transform.FindChild( "SpinnerParentCharacter" );
      }
      else
      {
        spinnerParentTransform = transform.FindChild( "SpinnerParent" );
      }

      if( spinnerParentTransform != null )
      {
        spinnerParentTransform.gameObject.SetActive( false );
      }
    }


    private string CampaignNavPathForCurrentLanguage()
    {
      return BuildNavPath( m_Data, true );
    }

    private string ClassicNavPathForCurrentLanguage()
    {
      return BuildNavPath( m_Data, false );
    }

    /// <summary>
    /// Builds a localized breadcrumb with " &gt; " separators. For example, a classic map gives
    /// MAIN MENU &gt; INTEL &gt; LEVELS &gt; CLASSIC, and a game mode has no middle segment.
    /// </summary>
    private string BuildNavPath( TelneTroUniverseObject data, bool isCampaignMap )
    {
      StringBuilder path = new StringBuilder();
      path.Append( LocalizationManager.Instance.GetStringByTag( "MAIN MENU" ) );
      path.Append( " > " );
      path.Append( LocalizationManager.Instance.GetStringByTag( "INTEL" ) );

      if( data is Frontier || data is History || data is Character || data is Faction || data is Tech )
      {
        path.Append( " > " );
        path.Append( LocalizationManager.Instance.GetStringByTag( "UNIVERSE" ) );
      }
      else if( data is GameMode )
      {
      }
      else if( data is Map )
      {
        path.Append( " > " );
        path.Append( LocalizationManager.Instance.GetStringByTag( "LEVELS" ) );
      }
      else if ( data is TitanChassis )
      {
        path.Append( " > " );
        path.Append( LocalizationManager.Instance.GetStringByTag( "ARMORY" ) );
        path.Append( " > " );
        path.Append( LocalizationManager.Instance.GetStringByTag( "TITANS" ) );
      }

      path.Append( " > " );
      path.Append( LocalizationManager.Instance.GetStringByTag( LoreLocalizeTag( data, isCampaignMap ) ) );

      return path.ToString();
    }

    /// <summary>
    /// Maps each data type to its localization tag, checked in order, and falls back to "LORE".
    /// Maps split into CAMPAIGN or CLASSIC by the flag.
    /// </summary>
    private string LoreLocalizeTag( TelneTroUniverseObject data, bool isCampaignMap )
    {
      if( data is Frontier )
      {
        return "THE FRONTIER";
      }
      else if( data is History )
      {
        return "HISTORY OF THE CONFLICT";
      }
      else if( data is Character )
      {
        return "CHARACTERS";
      }
      else if( data is Faction )
      {
        return "FACTIONS";
      }
      else if( data is Tech )
      {
        return "TECH";
      }
      else if( data is GameMode )
      {
        return "GAME MODES";
      }
      else if( data is Map )
      {
        if (isCampaignMap)
        {
          return "CAMPAIGN";
        }
        else
        {
          return "CLASSIC";
        }
      }
      else if( data is GameplayTip )
      {
        return "ADVANCED COMBAT TIPS";
      }
      else if ( data is TitanChassis )
      {
        return "CHASSIS";
      }

      return "LORE";
    }



    /// <summary>
    /// Maps, factions, tech and tips share the STORY layout. An unrecognized type is logged and
    /// also treated as STORY.
    /// </summary>
    private LorePanelType GetPanelTypeFromDataType( TelneTroUniverseObject data )
    {
      if( data is Frontier || data is History || data is Tech || data is GameplayTip || data is Map || data is Faction )
      {
        return LorePanelType.STORY;
      }
      else if( data is Character )
      {
        return LorePanelType.CHARACTER;
      }
      else if ( data is TitanChassis )
      {
        return LorePanelType.TITAN;
      }
      else if( data is GameMode )
      {
        return LorePanelType.GAME_MODE;
      }

      SmartGlassController.getInstance().NativeLog( "Found an unrecognized lore panel data type: " + data.ToString() );

      return LorePanelType.STORY;
    }

  }
}
