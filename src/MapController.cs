/*
 * Drives a live overhead map panel: loads a map texture from an asset bundle by name, takes world
 * bounds from the matching map data, builds hardpoint icons, then keeps pilot, titan, bot, flag,
 * turret and dropship icons in step with incoming JSON messages. Touch gestures are passed to the
 * camera controller, and a camera lock re-follows the current player's icon every LateUpdate.
 * Loading runs MapChanged, then the bundle callbacks, then the CreateMap coroutine, moving
 * MapState through Loading to Loaded or Failed; the message-type MapUpdate drops data until
 * Loaded. Each batch marks one slice of icons inactive, refreshes the listed ones and removes the
 * rest. A group of fake-data methods builds message-shaped strings from random positions.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using TelneTro;
using SimpleJSON;

/// <summary>
/// Awake stores each instance in the static s_mapController, so Instance returns whichever
/// component awoke last.
/// </summary>
public class MapController : InputController
{
	/// <summary>
	/// The child named "Map" is looked up in Awake. CreateMap sets its scale to 100 by 100, so
	/// MapWidth and MapHeight both read 100 once a map has loaded.
	/// </summary>
	public GameObject Map
	{
    	get;
    	private set;
    }
	public float MapWidth
	{
		get
		{
			return Map.transform.localScale.x;
		}
	}
	public float MapHeight
	{
		get
		{
			return Map.transform.localScale.y;
		}
	}

	public float iconLerpDuration		= 1f;
	public float iconSpawnDuration		= 0.4f;
	public float iconDestroyDuration	= 2f;
	public float iconPingDuration		= 0.25f;
	public float iconPingScale			= 1.25f;
	public float iconPingDelay;
	public bool iconConstraintsEnabled	= true;
	/// <summary>
	/// Passed to AddElement for the icon sprite of every spawned icon and, for the current player
	/// only, for the direction cone placed iconConeOffset above it.
	/// </summary>
	public UnityEngine.Object iconElement;
	public UnityEngine.Object nameElement;
	public float iconScaleDefault;
	public float iconConeOffset;
	public float iconNameOffset;
	public float iconNameScale;
	public bool iconScaleWithZoom;
	public float iconScaleWithZoomMin;
	public float iconScaleWithZoomMax;
	/// <summary>
	/// Read only by fakeMovement: a moving fake icon steps this many world units along its up
	/// vector and turns by a random angle within plus or minus iconStepAngle degrees.
	/// </summary>
	public float iconStepSize			= 50f;
	public float iconStepAngle			= 20f;

	public UIPanel panelRef;

	/// <summary>
	/// ControlColor picks among these by team relation and forces alpha to 0.4.
	/// </summary>
	public Color FriendColor;
	public Color NeutralColor;
	public Color EnemyColor;
	public Color RedColor;

	/// <summary>
	/// A percentage checked against Random.Range(0, 100) in the fake-data methods; with 10, an
	/// enemy entry is reported or fires in about one call in ten.
	/// </summary>
	public float fireRateMax		= 10.0f;

	public int firstIMCPilotId		= 0;
	/// <summary>
	/// fakeConnectedPlayerData gives team 0 to ids below this value and team 1 to the rest, so with
	/// 6 the ids 0 to 5 are team 0.
	/// </summary>
	public int firstMilitiaPilotId	= 6;

	/// <summary>
	/// fakeAIMapData uses ids 0 to numBotsTotal-1 for friendly bots and numBotsTotal to
	/// 2*numBotsTotal-1 for hostile ones.
	/// </summary>
	public int numBotsTotal;
	int[] pilotIds					= { 0, 1, 2, 4, 5, 6, 8, 9, 11 };
	int[] titanIds					= { 0, 1, 4, 6, 9, 11 };

	MapCameraController camController;
	/// <summary>
	/// While true, LateUpdate keeps the camera on the current player's icon. Panning, switching the
	/// locate toggle off, MapChanged and CreateMap clear it.
	/// </summary>
	bool CameraLockState = false;

	UIStateToggleBtn locateToggleButton;
	UIStateToggleBtn nameToggleButton;
	UIStateToggleBtn zoneAToggleButton;
	UIStateToggleBtn zoneBToggleButton;
	UIStateToggleBtn zoneCToggleButton;
	SpriteText roundTimeText;

	/// <summary>
	/// World-space bounds of the loaded map, set in CreateMap. The y axis falls from topLeft to
	/// botRight, so worldH is topLeft.y minus botRight.y.
	/// </summary>
	Vector2 topLeft;
	Vector2 botRight;
	float worldW;
	float worldH;

	/// <summary>
	/// Index into the full map list that MapChanged uses and advances when called without a name.
	/// </summary>
	int debugMapIndex;
	public bool debugChangeMap;

	string mapName;
	public static MapController s_mapController	= null;
	public static MapController Instance		{ get { return s_mapController; } }

	public enum MapLoadState
	{
	  Unloaded,
	  Loading,
	  Loaded,
	  Failed
	};
	MapLoadState _mapState;
	public MapLoadState MapState				{ get { return _mapState; } private set { _mapState = value; } }
	public bool MapReady						{ get { return MapState == MapLoadState.Loaded; } }

	/// <summary>
	/// Reloads the map for the current level, waits for Loaded, then waits until the round is
	/// active and the current player is alive. It then applies hardpoint mode, locks the camera on
	/// the player and brings the panel in. If the load fails, MapReady never turns true and the
	/// first loop waits until the coroutine is stopped.
	/// </summary>
	IEnumerator BringInMapWhenReady()
	{
		// force map refresh
		MapChanged(GameState.Instance.CurrentLevelId);
		
		// wait till map is ready
		while (!MapReady)
			yield return null;

		// wait till the round and player are active
		while (!GameState.Instance.RoundActive || !GameState.Instance.CurrentPlayerIsAlive())
		{
			// Only the Playing state keeps the wait going; any other state ends the coroutine
			// without showing the panel.
			if (GameState.Instance.CurrentState != GameState.State.Playing)
			{
				SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.INFO, "MAP: BringInMap stopped because not playing ");
				yield break;
			}
			yield return null;
		}

		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.INFO, "MAP: BringInMap CurrentGameMode is '" + GameState.Instance.CurrentGameMode + "'");
		// Hardpoint buttons and icons are shown only when the mode string is exactly "cp".
		GameModeSetup(GameState.Instance.CurrentGameMode == "cp");

		// Set the lock on the camera to follow the player
		CameraLockState = true;

		// The live map button gets the panel name here; Awake and DismissMap set it back to null.
		panelRef.transform.parent.FindChild("ButtonLiveMap").GetComponent<UIBtnChangePanel>().panel = "LiveMapPanel";
	    UIPanelManager uiPanelManager = panelRef.transform.parent.GetComponent<UIPanelManager>();
	    if( uiPanelManager.CurrentPanel != panelRef )
	    {
	      uiPanelManager.BringIn(panelRef);
	    }
	}

	public void ShowNoMapDialog()
	{
		// The dialog appears when the map is not loaded or this is not the primary device;
		// otherwise the call does nothing.
		if( MapState != MapLoadState.Loaded || GameState.Instance.CurrentDeviceState != GameState.XboxDeviceState.PrimaryDevice )
		{
			UIGenericDialog.Instance.ShowDialog(
				UIGenericDialog.Instance.uiDialogPanelManager,
				UIGenericDialog.DialogLayout.TripleTextIconSingleButton, 
				LocalizationManager.Instance.GetStringByTag("SECONDARY SMARTGLASS DIALOG"), 
				true,
				LocalizationManager.Instance.GetStringByTag("OK"),
				null,
				null,
				null,
				null,
				true,
				true,
				LocalizationManager.Instance.GetStringByTag("SECONDARY SMARTGLASS DIALOG LIST"),
				LocalizationManager.Instance.GetStringByTag("SECONDARY SMARTGLASS DIALOG NOTE"));
		}
	}

	public void BringInMap()
	{
		// 1) Start Coroutine to check if game is in a state to display map
		// 2) Once it is, lock our camera to follow the player
		// 3) Bring in the panel
		StartCoroutine(BringInMapWhenReady());
	}
	
	/// <summary>
	/// Clears the round and match flags, detaches the live map button from the panel, tears down a
	/// loaded map and dismisses the panel if it is showing.
	/// </summary>
	public void DismissMap()
	{
		GameState.Instance.RoundActive = false;
		GameState.Instance.MatchActive = false;

		panelRef.transform.parent.FindChild("ButtonLiveMap").GetComponent<UIBtnChangePanel>().panel = null;

		// Stopping coroutines first ends a pending BringInMapWhenReady, so it cannot bring the
		// panel back in after this dismiss. It also ends any momentum run or CreateMap in
		// progress.
		StopAllCoroutines();
		DestroyMap();

		UIPanelManager uiPanelManager = panelRef.transform.parent.GetComponent<UIPanelManager>();
		if( uiPanelManager.CurrentPanel == panelRef ) {
			uiPanelManager.Dismiss();
		}
	}

	/// <summary>
	/// Runs when the bring-in transition ends: attaches the render texture, makes sure a map and a
	/// team exist, syncs the death overlay with the player's state and enables gesture input.
	/// </summary>
	private void bringinDelegate(EZTransition transition)
	{
		// Attach our render texture
		panelRef.transform.FindChild("Quad").GetComponent<RenderSurface>().AttachRenderTexture();

		// Show the map map if we don't have it
		if (!MapReady)
		{
			// With no name, MapChanged takes the map at debugMapIndex from the full list, not the
			// current level.
			MapChanged();
		}

		// Explicitly show either team icons if it's not set
		if (GameState.Instance.CurrentTeam == GameState.Team.None)
		{
			// Setting "imc" gives IsFriendly a team to compare against; with Team.None every icon
			// would count as hostile.
			TeamChanged("imc");
		}

		// Dismiss scoreboards
		UIScoreboardPanelLogic.Instance.DismissScoreboard();
		if (GameState.Instance.CurrentPlayerIsAlive())
			UILogic.getInstance().DismissYouAreDead();
		else
			UILogic.getInstance().ShowYouAreDead();

		// Let us do any operation while map panel is up
		UIManager.instance.warnOnNonUiHits = false;

		// Enable Controller!
		Enabled = true;
	}

	/// <summary>
	/// Registered for both DismissForward and DismissBack, so input is disabled however the panel
	/// leaves.
	/// </summary>
	private void dismissDelegate(EZTransition transition)
	{
		// De-attach our render texture
		panelRef.transform.FindChild("Quad").GetComponent<RenderSurface>().DetachRenderTexture();

		// Stop Doing Any Operation While Map Panel Is Up
		UIManager.instance.warnOnNonUiHits = true;

		// Disable Controller!
		Enabled = false;
	}

	void Awake()
	{
		s_mapController = this;
		// The component requires a child named "Map"; FindChild returns null otherwise and
		// .gameObject then throws.
		Map = transform.FindChild("Map").gameObject;
		Map.GetComponent<MeshRenderer>().enabled = true;
		MapState = MapLoadState.Unloaded;

		// Set Live Map listeners to change the panel on select.
		panelRef.transform.parent.FindChild("ButtonLiveMap").GetComponent<UIBtnChangePanel>().scriptWithMethodToInvoke = Instance;
		panelRef.transform.parent.FindChild("ButtonLiveMap").GetComponent<UIBtnChangePanel>().panel = null;
	}

	void Start()
	{
		// Each gesture callback from the input controller is routed to a camera operation below.
		onTap = tapDelegate;
		onDoubleTap = doubleTapDelegate;
		onPan = panDelegate;
		onPinch = pinchDelegate;
		onPanComplete = panCompleteDelegate;

		if(panelRef != null)
		{
			panelRef.GetTransition(UIPanelManager.SHOW_MODE.BringInForward ).AddTransitionEndDelegate( bringinDelegate );
			panelRef.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate( dismissDelegate );
			panelRef.GetTransition(UIPanelManager.SHOW_MODE.DismissBack   ).AddTransitionEndDelegate( dismissDelegate );

			locateToggleButton = panelRef.transform.FindChild("RightButtonClusterGroup/LocateToggle").GetComponent<UIStateToggleBtn>();
			// The state is set before the handler is attached, the same order
			// SetToggleStateNoDelegate uses when changing state from code.
			locateToggleButton.SetToggleState("False");
			locateToggleButton.AddValueChangedDelegate(LocateToggle);

			nameToggleButton = panelRef.transform.FindChild("RightButtonClusterGroup/NameToggle").GetComponent<UIStateToggleBtn>();
			nameToggleButton.SetToggleState("False");
			nameToggleButton.AddValueChangedDelegate(NameToggle);

			zoneAToggleButton = panelRef.transform.FindChild("TopScoreClusterGroup/ZoneAIcon").GetComponent<UIStateToggleBtn>();
			zoneAToggleButton.AddValueChangedDelegate(FollowA);

			zoneBToggleButton = panelRef.transform.FindChild("TopScoreClusterGroup/ZoneBIcon").GetComponent<UIStateToggleBtn>();
			zoneBToggleButton.AddValueChangedDelegate(FollowB);

			zoneCToggleButton = panelRef.transform.FindChild("TopScoreClusterGroup/ZoneCIcon").GetComponent<UIStateToggleBtn>();
			zoneCToggleButton.AddValueChangedDelegate(FollowC);

			roundTimeText = panelRef.transform.FindChild("TopScoreClusterGroup/RoundTimerText").GetComponent<SpriteText>();

			// Shows "0:00" until the first real update arrives.
			RoundTimeUpdate(0);
		}
		
		camController = gameObject.GetComponentInChildren<MapCameraController>();
		
		// Input stays off until bringinDelegate turns it on after the panel transition.
		Enabled = false;
		
		MapIconController.Initialize();
	}
	
	/// <summary>
	/// Once loaded, stops every coroutine on this component, including a momentum run and a
	/// pending BringInMapWhenReady. Following, tapping or zooming while CreateMap is still running
	/// must not cancel the load.
	/// </summary>
	void StopCoroutinesOnceLoaded()
	{
		if( MapState == MapLoadState.Loaded )
			StopAllCoroutines();
	}

	/// <summary>
	/// Tapping follows the tapped map position and zeroes momentum so no leftover pan glide moves
	/// the camera away.
	/// </summary>
	void tapDelegate(Vector2 position)
	{
		StopCoroutinesOnceLoaded();
		camController.Follow(position);
		camController.Momentum = Vector2.zero;
	}
	
	/// <summary>
	/// Coroutines are stopped before ZoomAbs starts, so the new zoom coroutine is not cancelled by
	/// the same call.
	/// </summary>
	void doubleTapDelegate(Vector2 position)
	{
		StopCoroutinesOnceLoaded();
		StartCoroutine(camController.ZoomAbs());
		camController.Follow(position);
		camController.Momentum = Vector2.zero;
	}
	
	void pinchDelegate(Vector2 delta)
	{
		StopCoroutinesOnceLoaded();
		camController.ZoomRel(delta);
		camController.Momentum = Vector2.zero;
	}
	
	/// <summary>
	/// A zero delta only records momentum. A real drag breaks any follow and the player lock before
	/// moving, so LateUpdate does not pull the camera back.
	/// </summary>
	void panDelegate(Vector2 delta)
	{
		StopCoroutinesOnceLoaded();
		if(delta.x != 0 || delta.y != 0) {
			camController.Follow(null);
			CameraLockState = false;
			camController.MoveRel(delta);
		}
		camController.Momentum = delta;
	}
	
	/// <summary>
	/// The momentum applied is the last pan delta. Tap, pinch and follow zero it, and once the map
	/// is loaded any new gesture stops this coroutine.
	/// </summary>
	void panCompleteDelegate()
	{
		StartCoroutine(camController.ApplyMomentum());
	}

	// Input Methods ---------------------------------------------------------
	private void SetToggleStateNoDelegate(UIStateToggleBtn toggle, EZValueChangedDelegate del, string state)
	{
		toggle.RemoveValueChangedDelegate(del);
		toggle.SetToggleState(state);
		toggle.AddValueChangedDelegate(del);
	}

	/// <summary>
	/// The icon key depends on whether the player is in a titan, so the pilot and titan icons of
	/// one player are looked up separately. Returns null for a missing or dead player or a missing
	/// icon.
	/// </summary>
	private MapIconController FindCurrentPlayer()
	{
		GameState.Player currPlayer = GameState.Instance.GetCurrentPlayer();
		if (currPlayer != null && currPlayer.IsAlive)
		{
			int key = MapIconController.IconKey( currPlayer.InTitan ? MapIconController.IconKind.Titan : MapIconController.IconKind.Pilot, GameState.Player.CurrentPlayerIndex);
			return MapIconController.FindIconById(key);
		}
		return null;
	}

	public void Unfollow(MapIconController controller)
	{
		// The camera target is compared by its parent transform, so the follow counts as this
		// icon's when the target sits directly under the icon object.
		if (camController.CameraFocus.Target != null && camController.CameraFocus.Target.transform.parent == controller.gameObject.transform)
		{
			camController.Follow(null);
		}
	}

	/// <summary>
	/// Syncs the locate button with the camera: "True" only when the followed target belongs to the
	/// living current player's icon.
	/// </summary>
	public void OnFollow()
	{
		string state = "False";
		if (camController.CameraFocus.Target != null)
		{
			MapIconController myPlayer = FindCurrentPlayer();
			if (myPlayer != null && camController.CameraFocus.Target.transform.parent == myPlayer.gameObject.transform)
				state = "True";
		}

		SetToggleStateNoDelegate(locateToggleButton, new EZValueChangedDelegate(LocateToggle), state);
	}

	/// <summary>
	/// A null icon is ignored; otherwise the camera follows it with momentum cleared. The argument
	/// is returned unchanged.
	/// </summary>
	private MapIconController FollowIcon(MapIconController c)
	{
		if (c != null)
		{
			StopCoroutinesOnceLoaded();
			camController.Follow(c.gameObject);
			camController.Momentum = Vector2.zero;
		}
		return c;
	}

	/// <summary>
	/// Pressing zone A follows its hardpoint icon, then restores the button's state from who
	/// controls the point, since the press may have changed it. A missing icon gives "Normal".
	/// </summary>
	private void FollowA(IUIObject obj)
	{
		GameState.Team control = GameState.Team.None;
		MapIconController c = MapIconController.FindIconByName("hardpoint_a");
		if (c != null)
		{
			FollowIcon(c);
			control = c.Control;
		}
		SetToggleStateNoDelegate(zoneAToggleButton, new EZValueChangedDelegate(FollowA), ControlToggle(control));
	}

	private void FollowB(IUIObject obj)
	{
		GameState.Team control = GameState.Team.None;
		MapIconController c = MapIconController.FindIconByName("hardpoint_b");
		if (c != null)
		{
			FollowIcon(c);
			control = c.Control;
		}
		SetToggleStateNoDelegate(zoneBToggleButton, new EZValueChangedDelegate(FollowB), ControlToggle(control));
	}

	private void FollowC(IUIObject obj)
	{
		GameState.Team control = GameState.Team.None;
		MapIconController c = MapIconController.FindIconByName("hardpoint_c");
		if (c != null)
		{
			FollowIcon(c);
			control = c.Control;
		}
		SetToggleStateNoDelegate(zoneCToggleButton, new EZValueChangedDelegate(FollowC), ControlToggle(control));
	}

	void FollowCurrentPlayer()
	{
		MapIconController c = FindCurrentPlayer();
		if (c != null)
		{
			FollowIcon(c);
		}
	}

	/// <summary>
	/// Reads the state the press just set: "False" unlocks and stops following, anything else locks
	/// and follows the player.
	/// </summary>
	private void LocateToggle(IUIObject obj)
	{
		if (locateToggleButton != null)
		{
			if (locateToggleButton.StateName.Equals("False")) {
				camController.Follow(null);
				CameraLockState = false;
			} else {
				CameraLockState = true;
				FollowCurrentPlayer();
			}
		}
	}

	private void NameToggle(IUIObject obj)
	{
		// toggle the name layer
		camController.camera.cullingMask ^= 1 << (LayerMask.NameToLayer("MapName") & 31);
	}

	// Frame Updates ---------------------------------------------------------

	public override void Update()
	{
		// The debugChangeMap flag is cleared before MapChanged, so each setting loads exactly one
		// next map.
		base.Update();

		// For debugging purposes
		if (debugChangeMap)
		{
			debugChangeMap = false;
			MapChanged();
		}
	}

	/// <summary>
	/// Runs after every Update call in the frame. While locked, it re-follows the player whenever
	/// the target has been lost or points elsewhere, for example after the player switches between
	/// pilot and titan icons.
	/// </summary>
	void LateUpdate()
	{
		if (CameraLockState)
		{
			MapIconController myPlayer = FindCurrentPlayer();
			if (myPlayer != null)
			{
				if (camController.CameraFocus.Target == null || camController.CameraFocus.Target.transform.parent != myPlayer.gameObject.transform)
				{
					FollowCurrentPlayer();
				}
			}
		}
	}

	// Game Events -----------------------------------------------------------
	public void RoundTimeUpdate(int timeRemaining)
	{
		// Negative times are ignored. For 125 seconds, 125 / 60 = 2 and 125 % 60 = 5, padded to
		// "2:05".
		if (roundTimeText != null && timeRemaining >= 0)
		{
			int minutesLeft = timeRemaining / 60;
			int secondsLeft = timeRemaining % 60;
			roundTimeText.Text = minutesLeft + ":" + ((secondsLeft < 10) ? "0" : string.Empty) + secondsLeft; 
		}
	}

	public void MapChanged(string _mapName = null)
	{
		// Unload the level as soon as possible
		if( Map.GetComponent<FFBundleReferenceTracker>() != null )
		{
			// Bump the reference and destroy it
			Destroy(Map.GetComponent<FFBundleReferenceTracker>());
		}

		// Cycles the map list: with three maps and debugMapIndex 2, map 2 loads and the index
		// wraps to 0.
		if (_mapName == null)
		{
			mapName = UniverseDataManager.Instance.GetAllMaps()[debugMapIndex].mapName;
			debugMapIndex = (debugMapIndex + 1 < UniverseDataManager.Instance.GetAllMaps().Count) ? debugMapIndex + 1 : 0;
		}
		else
		{
			// A NullReferenceException while resolving the id counts as a failed load: mapName is
			// cleared and MapState becomes Failed without LoadBundle being called.
			try
			{
				mapName = UniverseDataManager.Instance.GetMapByDataId(_mapName).mapName;
			}
			catch (System.NullReferenceException)
			{
				mapName = null;
				onMapFail(string.Empty, null);
				return;
			}
		}

		// Reset UI
		RoundTimeUpdate(0);

		// Reset controller
		camController.Follow(null);
		// Any follow and player lock from the previous map are dropped before its icons are wiped.
		CameraLockState = false;

		// Wipe out any old icons because we want the new map!
		MapIconController.Reset();

		// An empty name starts no load and leaves MapState as it was.
		if (!string.IsNullOrEmpty(mapName))
		{
			MapState = MapLoadState.Loading;

			// LoadBundle reports through onMapSuccess, which starts CreateMap, or through
			// onMapFail, which marks the state Failed.
			FFBundleManager.Instance.LoadBundle(TelneTro.TFConfig.ASSETBUNDLE_URL,
			                                    mapName, 
			                                    onMapSuccess, 
			                                    onMapFail);
		}
	}

	void onMapSuccess(string bundleName, AssetBundle bundle)
	{
		StartCoroutine( CreateMap(bundleName, bundle) );
	}

	/// <summary>
	/// The bundle name and bundle are not used; only the state changes.
	/// </summary>
	void onMapFail(string bundleName, AssetBundle bundle)
	{
		MapState = MapLoadState.Failed;
	}

	// Map Renderer ----------------------------------------------------------

	private void DestroyMap()
	{
		// Map needs to actually be loaded
		if( MapState != MapLoadState.Loaded)
			return;

		// Wipe Out All Icons
		MapIconController.Reset();

		// Unload the level as soon as possible
		if( Map.GetComponent<FFBundleReferenceTracker>() != null )
		{
			// Bump the reference and destroy it
			Destroy(Map.GetComponent<FFBundleReferenceTracker>());
		}

		// The texture reference is cleared along with hiding the renderer, so the material no
		// longer holds the old map image.
		MeshRenderer mapRenderer = Map.GetComponent<MeshRenderer>();
		mapRenderer.enabled = false;
		mapRenderer.material.mainTexture = null;

		MapState = MapLoadState.Unloaded;
	}
	
	/// <summary>
	/// Builds a loaded map over several frames. MapState becomes Loaded only at the end, so icon
	/// messages stay ignored until the texture, bounds and hardpoint icons are all in place.
	/// </summary>
	IEnumerator CreateMap(string bundleName, AssetBundle bundle)
	{
		MeshRenderer mapRenderer = Map.GetComponent<MeshRenderer>();
		mapRenderer.enabled = false;
		// The texture inside the bundle must share the bundle's name. If it is missing or not a
		// Texture2D, the as-cast gives null and the renderer stays hidden below.
		Texture2D mapTexture = bundle.Load(bundleName) as Texture2D;
		mapRenderer.material.mainTexture = mapTexture;

		FFBundleReferenceTracker.AddReference( Map, bundle );
		TelneTro.Map mapData = GetMapDataByName(bundleName);

		float scale = mapData.Scale();
		topLeft		= mapData.Position();
		// The map spans 1024 units scaled by the data. With scale 2 and topLeft (-1000, 1000),
		// botRight is (1048, -1048) and worldW = worldH = 2048.
		botRight	= new Vector2(topLeft.x + 1024f*scale, topLeft.y - 1024f*scale);
		worldW		= botRight.x - topLeft.x;
        worldH		= topLeft.y - botRight.y;

		// A fixed 100 by 100 quad; the camera reset gets 0.5 * min(100, 100) = 50.
		Map.transform.localScale = new Vector3(100f, 100f, 1f);

		// Reset controller
		camController.Reset(0.5f * Mathf.Min(MapWidth, MapHeight));
		camController.Follow(null);
		CameraLockState = false;

		// Create the icons
		MapIconController.Reset();

		// concurrency issues with children
		while (MapIconController.Components.Count > 0)
			yield return null;

		// Ids follow each element's position in Elements, so non-hardpoint entries still use up an
		// id.
		int id = 0;
		foreach (TelneTro.MapElement e in mapData.Elements())
			CreateMapElement(e, id++);
		
		// concurrency issues with children
		while (!MapIconController.IconsReady)
			yield return null;

		// Paint the map
		mapRenderer.enabled = mapTexture != null;

		// Enable Icons
		MapIconController.Enable(true);

		// Unload Any Unused, infrequently called
		Resources.UnloadUnusedAssets();

		// We've loaded it and are ready to go
		MapState = MapLoadState.Loaded;
	}

	// JSON Methods ----------------------------------------------------------	

	public void GameModeSetup(bool hardpointsactive)
	{
		// Buttons and hardpoint icons are switched together, so a non-"cp" mode hides both.
		zoneAToggleButton.gameObject.SetActive(hardpointsactive);
		zoneBToggleButton.gameObject.SetActive(hardpointsactive);
		zoneCToggleButton.gameObject.SetActive(hardpointsactive);

		MapIconController c = MapIconController.FindIconByName("hardpoint_a");
		if (c != null) c.Enabled = hardpointsactive;

		c = MapIconController.FindIconByName("hardpoint_b");
		if (c != null) c.Enabled = hardpointsactive;

		c = MapIconController.FindIconByName("hardpoint_c");
		if (c != null) c.Enabled = hardpointsactive;
	}

	/// <summary>
	/// With no faction given, the current team swaps: IMC becomes Militia, Militia becomes IMC, and
	/// None stays None. "imc" and "militia" set the team directly; any other string sets None.
	/// Every icon is then made visible.
	/// </summary>
	public void TeamChanged(string _faction = null)
	{
		GameState.Team control = GameState.Team.None;
		if (string.IsNullOrEmpty(_faction))
		{
			if (GameState.Instance.CurrentTeam == GameState.Team.IMC)
			{
				control = GameState.Team.Militia;
			}
			else if (GameState.Instance.CurrentTeam == GameState.Team.Militia)
			{
				control = GameState.Team.IMC;
			}
		}
		else
			if (_faction.Equals("imc"))
		{
			control = GameState.Team.IMC;
		}
		else if (_faction.Equals("militia"))
		{
			control = GameState.Team.Militia;
		}
		
		GameState.Instance.setTeam(control);

		// Force all friendly icons to show
		foreach (KeyValuePair<int, MapIconController> kvp in MapIconController.Components)
		{
			kvp.Value.Visible = true;
		}
	}

	private void CreateMapElement(TelneTro.MapElement e, int id)
	{
		// Only "hardpoint" elements get icons. The element name becomes the object name, which
		// FindIconByName("hardpoint_a") and ControlChanged rely on.
		if(e.kind.Equals("hardpoint"))
		{
			GameObject subject =  new GameObject();
			subject.name = e.name;
			subject.transform.parent = transform.FindChild("Icons");
			MapIconController controller = subject.AddComponent<MapIconController>();
			controller.Init(MapIconController.IconKind.Hardpoint, id, e.icon);
			controller.Position = e.Position();
			controller.Direction = 0f;
			controller.AddElement(iconElement, "Icon", "MapIcon");
			controller.Snap();
			ControlChanged(controller, GameState.Team.None);
		}
	}

	/// <summary>
	/// Names the object type plus id, for example "pilot3". Position and heading are random
	/// placeholders that IconUpdate overwrites before the first Snap.
	/// </summary>
	private MapIconController Spawn(string iconType, MapIconController.IconKind iconKind, int id)
	{
		GameObject go = new GameObject();
		go.name = iconType + id;
		go.transform.parent = transform.FindChild("Icons");
		MapIconController controller = go.AddComponent<MapIconController>();
		controller.Init(iconKind, id, iconType);
		controller.Position = new Vector2(RandWorldX, RandWorldY);
		controller.Direction = UnityEngine.Random.Range(0f, 360f);

		// Bots and dropships are drawn at half scale.
		if (iconKind == MapIconController.IconKind.Bot || iconKind == MapIconController.IconKind.Dropship)
			controller.Scale = 0.5f;

		controller.AddElement(iconElement, "Icon", "MapIcon");
		return controller;
	}

	/// <summary>
	/// Applies one entry for one icon. Slots 0 and 1 are x and y in hundredths, so 12345 becomes
	/// 123.45. The heading slot has 90 subtracted, so 90 becomes 0. Team codes 0 and 1 map to IMC
	/// and Militia, anything else to None. Entries with fewer than two values are ignored.
	/// </summary>
	void IconUpdate(MapIconController.IconKind iconKind, int id, JSONNode data,
	                MapController.FriendlyType friendFoe = MapController.FriendlyType.Both,
	                MapController.PlayerType playerAI = MapController.PlayerType.Both)
	{
		JSONArray a = data.AsArray;

		int firing = 0;
		if (a.Count >= 2)
		{
			int key = MapIconController.IconKey(iconKind, id);

			MapIconController controller = MapIconController.FindIconById(key);
			string name = "bot";
			GameState.Team team = GameState.Team.None;

			if (iconKind == MapIconController.IconKind.Pilot || iconKind == MapIconController.IconKind.Titan)
			{
				firing = 1;
			    name = (iconKind == MapIconController.IconKind.Pilot) ? "pilot" : "titan";
 
				// AI titans carry no player record, so their team comes from the message's friend
				// or foe filter. An extra fourth slot carries the firing flag.
				if (playerAI == MapController.PlayerType.AIOnly)
				{
					if (friendFoe == MapController.FriendlyType.FriendOnly)
						team = IsFriendly(GameState.Team.IMC) ? GameState.Team.IMC : GameState.Team.Militia;
					else
						team = IsFriendly(GameState.Team.IMC) ? GameState.Team.Militia : GameState.Team.IMC;

					if (a.Count >= 4)
						firing = a[3].AsInt;

				}
				else
				{
					// An unknown player id returns before the icon is touched, so it stays
					// inactive and the following RemoveInactive drops it.
					GameState.Player player = GameState.Instance.GetPlayerWithId(id);
					if (player == null)
						return;

					team = player.CurrentTeam;
				}
			}
			else if (iconKind == MapIconController.IconKind.Dropship)
			{
				name = "evac";

				if (a.Count >= 4)
				{
					int teamCode = a[3].AsInt;
					if (teamCode == 0)
						team = GameState.Team.IMC;
					if (teamCode == 1)
						team = GameState.Team.Militia;
				}
			}
			else if (iconKind == MapIconController.IconKind.Flag)
			{
				name = "flag";

				if (a.Count >= 3)
				{
					int teamCode = a[2].AsInt;
					if (teamCode == 0)
						team = GameState.Team.IMC;
					if (teamCode == 1)
						team = GameState.Team.Militia;
				}
			}
			else if (iconKind == MapIconController.IconKind.Turret)
			{
				name = "turret";

				if (a.Count >= 4)
				{
					int teamCode =  a[3].AsInt;
					if (teamCode == 0)
						team = GameState.Team.IMC;
					if (teamCode == 1)
						team = GameState.Team.Militia;
				}
			}
			else if (iconKind == MapIconController.IconKind.Bot)
			{
				// FriendOnly bots get the current team; HostileOnly and Both get the other one.
				// With no team picked, IsFriendly is false, so friendly bots become Militia.
				if (friendFoe == MapController.FriendlyType.FriendOnly)
					team = IsFriendly(GameState.Team.IMC) ? GameState.Team.IMC : GameState.Team.Militia;
				else
					team = IsFriendly(GameState.Team.IMC) ? GameState.Team.Militia : GameState.Team.IMC;

				// By default Bots are firing
				firing = 1;
				// For bots, slot 2 is the firing flag; when it is absent the bot counts as firing.
				if (a.Count >= 3)
					firing = a[2].AsInt;
			}

			if (controller == null)
			{
				controller = Spawn(name, iconKind, id);

				if (iconKind == MapIconController.IconKind.Pilot || iconKind == MapIconController.IconKind.Titan)
				{
					// Name labels and the direction cone are added only when an icon is first
					// spawned. Only the current player's own icon gets the cone.
					controller.AddElement(nameElement, "Name", "MapName", new Vector3(0f, iconNameOffset, -0.1f));
					if (GameState.Player.CurrentPlayerIndex == id) {
						controller.AddElement(iconElement, "Direction", "MapIcon", new Vector3(0f, iconConeOffset));
					}
				}

				controller.Position  = new Vector2(a[0].AsFloat / 100, a[1].AsFloat / 100);
				if (iconKind == MapIconController.IconKind.Flag || iconKind == MapIconController.IconKind.Dropship)
				{
					// Flags and DropShips Have No Direction
					controller.Direction = 0f;
				}
				else
				{
					controller.Direction = a[2].AsFloat - 90;
				}
				
				controller.Snap();
				
				controller.Enabled = true;
			}
			else
			{
				controller.Position  = new Vector2(a[0].AsFloat / 100, a[1].AsFloat / 100);
				if (iconKind == MapIconController.IconKind.Flag || iconKind == MapIconController.IconKind.Dropship)
				{
					// Flags and DropShips Have No Direction
					controller.Direction = 0f;
				}
				else
				{
					controller.Direction = a[2].AsFloat - 90;
				}
			}
			
			// Team and firing are applied on every update, so ownership changes take effect even
			// for icons that already exist.
			ControlChanged(controller, team);

			// Marking As Active before we can apply a ping effect
			controller.Active = true;

			// Update controller firing state, used to sort active icons
			controller.Firing = firing == 1;

			if (controller.gameObject.GetComponent<IconDestroyBehaviour>())
			{
				// The icon is active again, so cancel its pending destruction
				Destroy(controller.gameObject.GetComponent<IconDestroyBehaviour>());
			}
			
			// Notify only if these are enemies
			if (!IsFriendly(team) && controller.Firing)
			{
				switch (iconKind)
				{
				case MapIconController.IconKind.Pilot:
				case MapIconController.IconKind.Titan:
				case MapIconController.IconKind.Bot:
					IconPingBehaviour.Add(controller.gameObject);
					break;
				default:
					break;
				}
			}
		}
	}
	
	public void MapUpdate(string msgType, JSONNode msg)
	{
		// Messages that arrive while the map is still loading or has failed are dropped.
		if (!MapReady)
			return;

		if (msgType.Equals("PlayerMapData"))
		{
			MapUpdate(MapIconController.IconKind.Pilot, msg["players"] as JSONClass, FriendlyType.Both, PlayerType.Both);
		}
		else if (msgType.Equals("TitanMapData"))
		{
			// Titan player data uses PlayerOnly, while the AI messages use AIOnly. This way each
			// message marks and prunes only its own titans and leaves the other set on the map.
			MapUpdate(MapIconController.IconKind.Titan, msg["titans"] as JSONClass, FriendlyType.Both, PlayerType.PlayerOnly);
		}
		else if (msgType.Equals("FriendlyAIMapData"))
		{
			MapUpdate(MapIconController.IconKind.Bot, msg["ais"] as JSONClass, FriendlyType.FriendOnly);
			MapUpdate(MapIconController.IconKind.Titan, msg["titans"] as JSONClass, FriendlyType.FriendOnly, PlayerType.AIOnly);
		}
		else if (msgType.Equals("HostileAIMapData"))
		{
			MapUpdate(MapIconController.IconKind.Bot, msg["ais"] as JSONClass, FriendlyType.HostileOnly);
			MapUpdate(MapIconController.IconKind.Titan, msg["titans"] as JSONClass, FriendlyType.HostileOnly, PlayerType.AIOnly);
		}
		else if (msgType.Equals("MiscMapData"))
		{
			MapController.Instance.MapUpdate( MapIconController.IconKind.Flag, msg["flags"] as JSONClass );
			MapController.Instance.MapUpdate( MapIconController.IconKind.Turret, msg["turrets"] as JSONClass );
			MapController.Instance.MapUpdate( MapIconController.IconKind.Dropship, msg["dropships"] as JSONClass );
		}
	}

	/// <summary>
	/// FriendlyOnly is an alias with the same value as FriendOnly.
	/// </summary>
	public enum FriendlyType { Both = -1, FriendOnly = 0, HostileOnly = 1, FriendlyOnly = FriendOnly };
	public enum PlayerType { Both = -1, PlayerOnly = 0, AIOnly = 1 };
	
	public void MapUpdate(MapIconController.IconKind iconKind, JSONClass data,
	                      MapController.FriendlyType friendFoe = MapController.FriendlyType.Both,
	                      MapController.PlayerType playerAI = MapController.PlayerType.Both)
	{
		// A missing section leaves all icons as they were. A present but empty section clears that
		// slice.
		if (data == null)
			return;

		// First, let's mark each icon as inactive
		MapIconController.MarkInactive(iconKind, friendFoe, playerAI);

		// Process the message after Inactive is set on all icons
		if (GameState.Instance.RoundActive)
		{
			foreach (KeyValuePair<string, JSONNode> kvp in data) {
	            int idTemp = 0;
	            // Keys are parsed as integers with a culture-independent NumberFormatInfo; keys
	            // that do not parse are skipped.
	            if (Int32.TryParse(kvp.Key, System.Globalization.NumberStyles.Any, new NumberFormatInfo(), out idTemp))
	                IconUpdate(iconKind, idTemp, kvp.Value, friendFoe, playerAI);
	        }
		}

		// Finally let's ditch all of those icons that aren't ready
		MapIconController.RemoveInactive(iconKind, friendFoe, playerAI);
	}

	public void HardpointUpdate(string name, GameState.Hardpoint state)
	{
		MapIconController c = MapIconController.FindIconByName(name);
		if (c == null)
			return;

		GameState.Team owningTeam = GameState.Team.None;
		// An empty or "neutral" state leaves the point uncontrolled. Otherwise owning team "2" is
		// IMC and "3" is Militia, and a "capping" state also pings the icon.
		if (!string.IsNullOrEmpty(state.State) && !state.State.Equals("neutral"))
		{
			if (!string.IsNullOrEmpty(state.OwningTeam))
			{
				if (state.OwningTeam.Equals("2"))
					owningTeam = GameState.Team.IMC;
				else if (state.OwningTeam.Equals("3"))
					owningTeam = GameState.Team.Militia;
			}

			if (state.State.Equals("capping"))
				IconPingBehaviour.Add(c.gameObject);
		}

		ControlChanged(c, owningTeam);
	}

	/// <summary>
	/// Linear search with an exact name match; returns null when no map has that name.
	/// </summary>
	TelneTro.Map GetMapDataByName(string mapName)
	{
		List<TelneTro.Map> game_map = TelneTro.UniverseDataManager.Instance.GetAllMaps();
		
		foreach (TelneTro.Map map in game_map)
		{
			if (map.mapName.Equals(mapName))
			{
				return map;
			}
		}
		return null;
	}

	// coordinate conversions
	// convert from world to normalized map coordinates
	// returns each in [0-1]
	public Vector3 WorldToNormalizedMap(Vector3 p)
	{
		// The y axis is flipped so 0 is the top edge. With topLeft (-1000, 1000) and worldW =
		// worldH = 2048, the point (24, -24) maps to (0.5, 0.5).
		return new Vector3( (p.x - topLeft.x) / worldW, (topLeft.y - p.y) / worldH, p.z );
	}

	// convert from world to absolute map coordinates
	// returns each in [-50 - 50]
	public Vector3 WorldToAbsoluteMap(Vector3 p)
	{
		Vector3 normalizedPoint = WorldToNormalizedMap(p);
		// Mathf.Lerp clamps its factor to 0..1, so points outside the map pin to the ±50 edge. The
		// y factor is flipped back, so normalized (0.25, 0.25) gives (-25, 25), with +50 at the
		// top.
		normalizedPoint.x = Mathf.Lerp(-50f, 50f, normalizedPoint.x);
		normalizedPoint.y = Mathf.Lerp(-50f, 50f, 1f-normalizedPoint.y);
		return normalizedPoint;
	}
		
	public bool IsFriendly(GameState.Team faction)
	{
		// You can't be friendly until you pick a team!
		if (GameState.Instance.CurrentTeam == GameState.Team.None)
			return false;

		return faction == GameState.Instance.CurrentTeam;
	}

	Color ControlColor(GameState.Team team)
	{
		Color c;
		if (team == GameState.Team.None)
			c = NeutralColor;
		else if (IsFriendly(team))
			c = FriendColor;
		else
			c = EnemyColor;
		c.a = 0.4f;
		return c;
	}

	/// <summary>
	/// The state names describe relation, not faction: "IMC" marks a friendly owner and "MCOR" a
	/// hostile one. For example, a Militia player sees a Militia-held point as "IMC".
	/// </summary>
	string ControlToggle(GameState.Team controlTeam)
	{
		if (controlTeam == GameState.Team.None)
			return "Normal";
		else
			return IsFriendly(controlTeam) ? "IMC" : "MCOR";
	}

	/// <summary>
	/// Skips the work when the team is unchanged unless forceUpdate is set. For hardpoints, the
	/// matching zone button is refreshed; any hardpoint not named _a or _b updates button C.
	/// </summary>
	void ControlChanged(MapIconController controller, GameState.Team controlTeam, bool forceUpdate = false)
	{
		if (controller != null)
		{
			// Commit only if there is a change
			if (controller.Control != controlTeam || forceUpdate)
			{
				controller.Control = controlTeam;
				
				if (controller.Kind == MapIconController.IconKind.Hardpoint)
				{
					if (controller.name.Equals("hardpoint_a"))
					{
						SetToggleStateNoDelegate(zoneAToggleButton, new EZValueChangedDelegate(FollowA), ControlToggle(controlTeam));
					}
					else if (controller.name.Equals("hardpoint_b"))
					{
						SetToggleStateNoDelegate(zoneBToggleButton, new EZValueChangedDelegate(FollowB), ControlToggle(controlTeam));
					}
					else
					{
						SetToggleStateNoDelegate(zoneCToggleButton, new EZValueChangedDelegate(FollowC), ControlToggle(controlTeam));
					}
				}
			}
		}
	}

	#region Fake Data Override
	bool RandBool { get { return UnityEngine.Random.Range(0, 2) == 0 ? true : false; } }
	/// <summary>
	/// Random points inside the loaded bounds; before CreateMap runs, these read from zeroed
	/// bounds.
	/// </summary>
	float RandWorldX { get { return UnityEngine.Random.Range(topLeft.x, botRight.x); } }
	float RandWorldY { get { return UnityEngine.Random.Range(botRight.y, topLeft.y); } }

	/// <summary>
	/// Emits one entry per fake pilot id, such as 8:[" name",1,0,0,0,0,0], each followed by a comma
	/// and with no enclosing braces. A pilot without a GameState record gets the name " ".
	/// </summary>
	public string fakeConnectedPlayerData()
	{
	    StringBuilder sb = new StringBuilder();
		foreach (int i in pilotIds)
		{
			GameState.Player player = GameState.Instance.GetPlayerWithId(i);
			string name = " ";
			int team = i < firstMilitiaPilotId ? 0 : 1;
			int ff_protect = 0;
			int class_type = 0;
	        if (player != null)
			{
				name = player.CurrentName;
			}

			sb.Append(i.ToString() + ":[\"" + name + "\"," + team.ToString() + ",0,0,0," + class_type.ToString() + "," + ff_protect.ToString() + "]").Append(",");
		}
		return sb.ToString();
	}

	/// <summary>
	/// Produces values in the message scale so IconUpdate's conversions undo them: positions times
	/// 100 and heading plus 90. Turrets and dropships stay put, others take one clamped step
	/// forward, and icons not yet on the map start at a random point.
	/// </summary>
	void fakeMovement(MapIconController controller, out int x, out int y, out int dir)
	{
		if (controller != null)
		{
			if (controller.Kind == MapIconController.IconKind.Turret || controller.Kind == MapIconController.IconKind.Dropship)
			{
				// Stationary kinds
				x = (int)(controller.Position.x * 100);
				y = (int)(controller.Position.y * 100);
				dir = (int)(controller.Direction + 90);
			}
			else
			{
				Vector3 step = controller.transform.up * iconStepSize;
				x = (int)(Mathf.Clamp(controller.Position.x + step.x, topLeft.x, botRight.x) * 100);
				y = (int)(Mathf.Clamp(controller.Position.y + step.y, botRight.y, topLeft.y) * 100);
				dir = (int)(controller.Direction + 90 + UnityEngine.Random.Range(-iconStepAngle, iconStepAngle));
			}
		}
		else
		{
			x = (int)(RandWorldX * 100);
			y = (int)(RandWorldY * 100);
			dir = UnityEngine.Random.Range(0, 360);
		}
	}

	public string fakePlayerMapData()
	{
		if (!MapReady)
			return string.Empty;

		StringBuilder sb = new StringBuilder();
		foreach (int i in pilotIds)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Pilot, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}

			GameState.Player player = GameState.Instance.GetPlayerWithId(i);
			if (player != null)
			{
				// Friendly players are always reported; others appear in about fireRateMax percent
				// of calls. Ids without a GameState record are left out.
				if (IsFriendly(player.CurrentTeam) || UnityEngine.Random.Range(0, 100) < fireRateMax)
				{
					int x, y, h;
					fakeMovement(controller, out x, out y, out h); 
					sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + h.ToString() + "]").Append(",");
				}
			}
		}

		return sb.ToString();
	}

	public string fakeTitanMapData()
	{
		if (!MapReady)
			return string.Empty;

		StringBuilder sb = new StringBuilder();
		foreach (int i in titanIds)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Titan, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}

			GameState.Player player = GameState.Instance.GetPlayerWithId(i);
			if (player != null)
			{
				if (IsFriendly(player.CurrentTeam) || UnityEngine.Random.Range(0, 100) < fireRateMax)
				{
					int x, y, h;
					fakeMovement(controller, out x, out y, out h); 
					sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + h.ToString() + "]").Append(",");
				}
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// With numBotsTotal 4, friendly bots use ids 0 to 3 and hostile ones 4 to 7, and the single
	/// titan is 1000 when friendly or 1001 when hostile. Friendly entries never fire.
	/// </summary>
	public string fakeAIMapData(bool friendly)
	{
		if (!MapReady)
			return string.Empty;

		StringBuilder sb = new StringBuilder();

		sb.Append("ais:{");
		for (int i = (friendly) ? 0 : numBotsTotal; i < numBotsTotal + ((friendly) ? 0 : numBotsTotal); i++)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Bot, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}
			int shouldFire = (!friendly && UnityEngine.Random.Range(0, 100) < fireRateMax) ? 1 : 0;

			int x, y, h;
			fakeMovement(controller, out x, out y, out h); 
			// The third bot value is the firing flag, matching the slot IconUpdate reads for bots.
			sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + shouldFire.ToString() + "]").Append(",");
		}
		sb.Append("},");

		int numTitans = 1;

		sb.Append("titans:{");
		for (int i = 1000 + ((friendly) ? 0 : numTitans); i < 1000 + (numTitans + ((friendly) ? 0 : numTitans)); i++)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Titan, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}
			int shouldFire = (!friendly && UnityEngine.Random.Range(0, 100) < fireRateMax) ? 1 : 0;

			int x, y, h;
			fakeMovement(controller, out x, out y, out h); 
			sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + h.ToString() + "," + shouldFire.ToString() + "]").Append(",");
		}
		sb.Append("}");

		return sb.ToString();
	}

	/// <summary>
	/// Builds two flags, two turrets and two dropships. Each uses its loop index as the team code,
	/// so entry 0 is IMC and entry 1 is Militia.
	/// </summary>
	public string fakeMiscMapData()
	{
		if (!MapReady)
			return string.Empty;

		StringBuilder sb = new StringBuilder();

		// Flags
		sb.Append("flags:{");
		for (int i = 0; i < 2; i++)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Flag, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}
			int x, y, h;
			fakeMovement(controller, out x, out y, out h); 
			// Flags put the team code in the third slot, where IconUpdate reads it for flags.
			sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + i.ToString() + "]").Append(",");
		}
		sb.Append("},");

		// Turrets
		sb.Append("turrets:{");
		for (int i = 0; i < 2; i++)
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Turret, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}
			int x, y, h;
			fakeMovement(controller, out x, out y, out h); 
			sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + h.ToString() + "," + i.ToString() + "]").Append(",");
		}
		sb.Append("},");

		// DropShips
		sb.Append("dropships:{");
		for (int i = 0; i < 2; i++) 
		{
			MapIconController controller = null;
			int key = MapIconController.IconKey(MapIconController.IconKind.Dropship, i);
			if (MapIconController.Components.ContainsKey(key))
			{
				controller = MapIconController.Components[key];
			}
			int x, y, h;
			fakeMovement(controller, out x, out y, out h); 
			sb.Append(i.ToString() + ":[" + x.ToString() + "," + y.ToString() + "," + h.ToString() + "," + i.ToString() + "]").Append(",");
		}
		sb.Append("}");

		return sb.ToString();
	}
	#endregion
}
