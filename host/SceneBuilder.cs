// The start (the engine host's part): builds the main scene (phone and tablet) the scripts expect.
using System;
using BrimeVo;
using TelneTro;
using UnityEngine;
using static SceneKit;

// Creation order is Awake order: the main camera (UIScaleAspect) comes before the arm camera
// (ArmDeviceSetup), and AppController before the panel scripts whose Start hides dialogs that
// BackButtonController.Init (AppController.Start) must still find.
public static partial class SceneBuilder
{
	public static void RegisterScenes()
	{
		// Both scene names are bound to the one Build method, so loading either of them runs the
		// same construction; Program.Main calls this before it builds the bootstrap scene.
		EngineHost.RegisterScene("TelneTroPhone", Build);
		EngineHost.RegisterScene("TelneTroTablet2", Build);
	}

	// The bootstrap scene: the Invoker first, so its Awake keeps it across the level load.
	public static void BuildBootstrap()
	{
		Go("Invoker", null, typeof(Invoker));
		Go("SceneSelector", null, typeof(SceneSelector));
	}

	// The phone and tablet scenes hold the same objects; the scripts pick their variant themselves.
	static void Build()
	{
		// Clears the cached holder so the first Prefab call of this build makes a fresh inactive
		// "Prefabs" root in the scene being built, instead of putting templates under the holder
		// object an earlier build created.
		ResetPrefabs();
		BuildCameras();
		BuildAppBackground();
		// The textures controller sits on the AppController object, so the returned component also
		// serves as the handle to that object: BuildArm fills its pilotArm, and BuildDebug reads
		// FFBundleManager from textures.gameObject.
		StartupLoadTexturesController textures = BuildAppController();
		GameObject uiManager = BuildUIManager();
		// BuildArm and BuildMap reach into uiManager through E, which creates any missing path
		// part as a plain object; a path that does not match the UI tree therefore yields a new
		// empty object, and the GetComponent after it returns null.
		BuildArm(uiManager, textures);
		BuildMap(uiManager);
		if (DebugScene)
		{
			BuildDebug(textures.gameObject);
		}
	}

	static void BuildCameras()
	{
		GameObject cam = Go("Main Camera", null, typeof(Camera), typeof(UIScaleAspect), typeof(Holocamera),
			typeof(HolocameraTrigger), typeof(ChangeToOrthoCamera));
		// Camera.main looks up this tag, so scripts asking for the main camera get this one.
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().orthographicSize = 5f;
		Go("TouchManager", null, typeof(TouchManager));
	}

	static void BuildAppBackground()
	{
		GameObject bg = Go("AppBackground", null);
		Es(bg, "TelnetroLogo:r", "TelnetroLogo/SandBoxIdText:G", "TelnetroLogo/CdnUrlText:G",
			"TelnetroLogo/VersionText:G", "QuadsGroup", "HatchOverlay:r");
		// E finds the VersionText that Es just created rather than making a second one, because it
		// looks up each part with Transform.Find before creating it.
		Add<VersionPopulator>(E(bg, "TelnetroLogo/VersionText"));
		E(bg, "TelnetroLogo/SandBoxIdText").SetActive(false);
		E(bg, "TelnetroLogo/CdnUrlText").SetActive(false);
		GameObject logoQuad = E(bg, "TelnetroLogo");
		// The logo quad is kept after its fade; Add returns the new component, so the flag is set
		// on it directly.
		Add<BackgroundUIQuad>(logoQuad).destroyAfterFade = false;
		BackgroundUILogic logic = Add<BackgroundUILogic>(bg);
		// The quad template gets its MeshRenderer from the ":r" spec before BackgroundUIQuad is
		// added, and it lives under the inactive Prefabs holder.
		logic.BackgroundQuadPrefab = Prefab("BackgroundQuad", ":r");
		Add<BackgroundUIQuad>(logic.BackgroundQuadPrefab);
		logic.QuadsGroup = E(bg, "QuadsGroup");
		logic.HatchOverlay = E(bg, "HatchOverlay");
		logic.LogoQuads = List(logoQuad);
	}

	static StartupLoadTexturesController BuildAppController()
	{
		// AppController and FFBundleManager share one object, which BuildDebug relies on when it
		// asks that object for FFBundleManager.
		GameObject app = Go("AppController", null, typeof(AppController), typeof(FFBundleManager));
		StartupLoadTexturesController tex = Add<StartupLoadTexturesController>(app);
		// Each Mat call makes a separate Material on the "Minimal Alpha" shader, so the five
		// fields never share an instance.
		tex.uiCoreMat = Mat();
		tex.uiBackgroundMat = Mat();
		tex.pilot_m_dmp_imc_viewhands_colMat = Mat();
		tex.device_dMat = Mat();
		tex.device_d_glowMat = Mat();
		Go("TelneTroVersionChecker", null, typeof(TelneTroVersionChecker));
		return tex;
	}

	// The arm: its camera carries ArmDeviceSetup; PilotArm is the pilot HUD the arm animation shows.
	static void BuildArm(GameObject uiManager, StartupLoadTexturesController textures)
	{
		GameObject armCam = Go("PilotArmCamera", null, typeof(Camera));
		// Code letters per SceneKit: n adds Animation and r a MeshRenderer, and MapButton's 3xr
		// adds a UIButton3D, a BoxCollider and a MeshRenderer, in that order.
		Es(armCam, "PilotArm", "PilotArm/OffsetParent/ArmParent:n",
			"PilotArm/OffsetParent/ArmParent/Device_Export_Glow:nr", "PilotArm/OffsetParent/ArmParent/DeviceRight",
			"PilotArm/OffsetParent/ArmParent/DeviceRight/Map_Button_Parent/MapButton:3xr",
			"FrozenScreenTransform", "FrozenScreenLeftTransform", "FrozenScreenRightTransform");
		GameObject pilotArm = E(armCam, "PilotArm");
		GameObject armParent = E(armCam, "PilotArm/OffsetParent/ArmParent");
		ArmDeviceSetup setup = Add<ArmDeviceSetup>(armCam);
		setup.ArmParentTransform = armParent.transform;
		setup.OffsetParentTransform = E(armCam, "PilotArm/OffsetParent").transform;
		setup.DeviceRightTransform = E(armCam, "PilotArm/OffsetParent/ArmParent/DeviceRight").transform;
		GameObject mapButton = E(armCam, "PilotArm/OffsetParent/ArmParent/DeviceRight/Map_Button_Parent/MapButton");
		setup.MapButton = mapButton.GetComponent<UIButton3D>();
		// The live-map button must already carry a UIBtnChangePanel at this path, because E adds
		// no component here; otherwise m_mapButton is null.
		Add<UI3DMapButtonLogic>(mapButton).m_mapButton = E(uiManager, "MainPanelManager/MainFlowPanel/LiveMapPanelManager/ButtonLiveMap").GetComponent<UIBtnChangePanel>();
		textures.pilotArm = pilotArm;

		// The class label is set for titan classes only, just before the titan HUD shows.
		GameObject titanHud = Go("TitanHud", null);
		Es(titanHud, "TitanHudFrame:r", "PlayerClassLabel:L");
		UIPilotTitanHudLogic hud = Add<UIPilotTitanHudLogic>(Go("PilotTitanHud", null));
		hud.armCamera = armCam.GetComponent<Camera>();
		hud.armParent = armParent;
		hud.pilotHudGos = List(pilotArm);
		hud.titanHudGos = List(titanHud);
		hud.pilotToTitanTransitionObjectsPrefab = PilotToTitanPrefab();
		hud.titanToPilotTransitionObjectsPrefab = TitanToPilotPrefab();
	}

	static GameObject PilotToTitanPrefab()
	{
		GameObject p = Prefab("PilotToTitanTransitionObjectsPrefab", ":l", "CenterGroup:n", "CenterGroup/TeamIcon:rh",
			"BootText:L", "TextBG:r", "UILinesBG:r", "LineRendererMaskGroup/v0", "LineRendererMaskGroup/v1",
			"LineRendererMaskGroup/v2", "LineRendererMaskGroup/v3");
		// Four vertices, matching the four mask points v0 to v3 created above.
		Add<UILinesMaskScript>(p).numberOfVerticies = 4;
		PilotToTitanTransition t = Add<PilotToTitanTransition>(p);
		// C with a bare path adds nothing; it fetches the component from the object that the spec
		// above created.
		t.bootText = C<SpriteText>(p, "BootText");
		t.textBG = E(p, "TextBG");
		t.uiLinesBG = E(p, "UILinesBG");
		t.teamIcon = E(p, "CenterGroup/TeamIcon");
		t.centerGroupAnimation = C<Animation>(p, "CenterGroup");
		t.teamIconDistortion = C<HoloDistortion>(p, "CenterGroup/TeamIcon");
		return p;
	}

	static GameObject TitanToPilotPrefab()
	{
		GameObject p = Prefab("TitanToPilotTransitionObjectsPrefab", "FrozenScreenParent:n", "FrozenScreenParent/FrozenScreen:r",
			"FadeToBlackFG:r", "PilotTransitionDimmer:r", "StaticLine:r");
		TitanToPilotTransition t = Add<TitanToPilotTransition>(p);
		t.frozenScreen = E(p, "FrozenScreenParent/FrozenScreen");
		t.frozenScreenParent = E(p, "FrozenScreenParent");
		t.fadeToBlackFG = E(p, "FadeToBlackFG");
		t.m_pilotTransitionDimmer = E(p, "PilotTransitionDimmer");
		t.staticLine = E(p, "StaticLine");
		return p;
	}

	// The live map rig: MapController with its children Map, Icons and Camera; its panel sits in the UI.
	static void BuildMap(GameObject uiManager)
	{
		GameObject rig = Go("MapController", null);
		Es(rig, "Map:r", "Icons", "Camera:m");
		Add<MapCameraFocus>(E(rig, "Camera"));
		Add<MapCameraController>(E(rig, "Camera")).minCameraOrthoScale = 0.5f;
		GameObject panel = E(uiManager, "MainPanelManager/MainFlowPanel/LiveMapPanelManager/LiveMapPanel");
		RenderSurface surface = Add<RenderSurface>(E(panel, "Quad"));
		surface.renderCamera = C<Camera>(rig, "Camera");
		MapController map = Add<MapController>(rig);
		// LiveMapPanel's UIPanel must already exist on the UI side, as nothing here adds one.
		map.panelRef = panel.GetComponent<UIPanel>();
		map.inputSurface = E(panel, "Quad");
		map.iconElement = Prefab("MapIconElement", ":r");
		map.nameElement = Prefab("MapNameElement", ":L", "BG:r");
		map.iconScaleDefault = 1f;
		map.iconNameScale = 1f;
		map.iconScaleWithZoomMin = 0.5f;
		map.iconScaleWithZoomMax = 2f;
		map.FriendColor = new Color(0f, 1f, 0f, 1f);
		map.NeutralColor = Color.white;
		map.EnemyColor = new Color(1f, 0f, 0f, 1f);
		map.RedColor = new Color(1f, 0f, 0f, 1f);
		// The panel's parent is LiveMapPanelManager, so this is the same ButtonLiveMap that
		// UI3DMapButtonLogic received in BuildArm; its method is named only as a string, and
		// nothing here checks it.
		UIBtnChangePanel live = E(panel.transform.parent.gameObject, "ButtonLiveMap").GetComponent<UIBtnChangePanel>();
		live.methodToInvoke = "ShowNoMapDialog";
	}
}
