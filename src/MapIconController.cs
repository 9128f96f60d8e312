/*
 * Loads map icon textures from asset bundles into a shared name-to-texture table and drives each
 * icon on the map. Initialize makes LoadIcons run once universe data has loaded. LoadIcons
 * requests each pending bundle, and the success and failure callbacks fill the table and count the
 * bundles down. Each icon adds itself to a static table keyed by kind and id when Init sets its
 * id, and removes itself when destroyed. Every LateUpdate picks the icon's texture and colour by
 * team, eases its position and rotation, clamps it to the camera view, sets its depth by kind and
 * scales it with zoom.
 */
using UnityEngine;
using System.Collections.Generic;
using TelneTro;
public class MapIconController : MonoBehaviour {
	public enum IconKind {
		Pilot = 1,
		Titan = 2,
		Bot = 3,
		Flag = 4,
		Turret = 5,
		Dropship = 6,
		Hardpoint = 7,
	}

	//Bundle loading variables
	private static Dictionary<string, Texture2D> s_mapIcons = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Filled by LoadIcons from universe data; each entry's name becomes a key in IconDict and its
	/// image names the asset to load.
	/// </summary>
	private static List<TelneTro.MapIcon> mapIcons = null;
	public static Dictionary<string, Texture2D> IconDict {
		get {
			return s_mapIcons;
		}
	}

	private static List<string> iconBundles = new List<string>();

	/// <summary>
	/// True only after the icon list has been read and every requested bundle has succeeded or, in
	/// local mode, failed.
	/// </summary>
	public static bool IconsReady {
		get {
			return MapIconController.mapIcons != null && MapIconController.iconBundles.Count == 0;
		}
	}
	
	/// <summary>
	/// Starts at int.MaxValue so IsLoadingBundles reads true before any load has begun; LoadIcons
	/// resets it to the number of bundles requested.
	/// </summary>
	private static int s_pendingBundleCount = int.MaxValue;
	public static bool IsLoadingBundles {
		get {
			return s_pendingBundleCount > 0;
		}
	}
	public static void Initialize() {
		UniverseDataManager.Instance.RegisterUniverseDataLoadedCallback(LoadIcons);
	}

	private static void LoadIcons() {
		LoadIcons(true);
	}
	
	private bool constrained;
	private static bool s_checkForRemoteUpdate = false;
	private static bool s_hasBundleLoadFailed = false;

	/// <summary>
	/// Clears the failure flag and the texture table on each call, so a retry or a switch to local
	/// bundles starts from an empty IconDict.
	/// </summary>
	private static void LoadIcons( bool checkForRemoteUpdate ) {

		s_hasBundleLoadFailed = false;
		s_checkForRemoteUpdate = checkForRemoteUpdate;
		
		mapIcons = UniverseDataManager.Instance.GetAllMapIcons();
		
		if (!iconBundles.Contains("MapIcons")) {
			iconBundles.Add("MapIcons");
		}
		
		s_pendingBundleCount = iconBundles.Count;
		IconDict.Clear();
		
		foreach (string s in iconBundles) {
			// With checkForRemoteUpdate false the URL is null, so the bundle manager is asked for
			// the bundle without the remote address.
			FFBundleManager.Instance.LoadBundle(checkForRemoteUpdate ? TFConfig.ASSETBUNDLE_URL : null,s + ( checkForRemoteUpdate ? "" : "" ),onIconSuccess,onIconFail);
		}
	}
	
	private static void onIconSuccess(string bundleName, AssetBundle bundle) {
		// Every icon named in mapIcons is loaded from the bundle. Names must be unique, because
		// Dictionary.Add throws on a repeated key.
		foreach (MapIcon mapIcon in mapIcons) {
			IconDict.Add(mapIcon.name, bundle.Load(mapIcon.image) as Texture2D);
		}
		
		// Make sure we Unload the bundle later
		FFBundleReferenceTracker.AddReference(MapController.Instance.gameObject, bundle);
		iconBundles.Remove(bundleName);
		s_pendingBundleCount = s_pendingBundleCount - 1;
	}
	
	private static void onIconFail(string bundleName, AssetBundle bundle) {
		Debug.LogWarning("LOADING ICON BUNDLE FAILED " + bundleName);

		// In remote mode the bundle stays pending and the prompt is shown only once per LoadIcons
		// call. Its two callbacks restart loading, either remotely or from local bundles.
		if (s_checkForRemoteUpdate) {
			if (!s_hasBundleLoadFailed) {
				s_hasBundleLoadFailed = true;
				StartUpController.Instance.ShowBundleLoadFailed(RetryBundleLoadCallback, UseLocalBundleLoadCallback );
			}
		}
		else {
			// In local mode a failed bundle still counts as finished, so IconsReady can turn true
			// with the table missing some textures.
			iconBundles.Remove(bundleName);
			s_pendingBundleCount = s_pendingBundleCount - 1;
		}
	}

	private static void RetryBundleLoadCallback() {
		LoadIcons( true );
	}

	private static void UseLocalBundleLoadCallback() {
		LoadIcons( false );
	}



	//Icon Creation
	private static Dictionary<int, MapIconController> s_components = new Dictionary<int, MapIconController>();
	
	public static Dictionary<int, MapIconController> Components {
		get {
			return s_components;
		}
	}

	// Calls destroy for all MapIconControllers, which when destroyed
	// silently remove themselves from the Components collection
	public static void Reset() {
		// Destroy takes effect at the end of the frame, so OnDestroy's removal from Components
		// does not alter the table during this loop.
		foreach ( KeyValuePair<int, MapIconController> kvp in Components ) {
			GameObject.Destroy( kvp.Value.gameObject );
		}
	}

	public static void Enable( bool enabled ) {
		foreach ( KeyValuePair<int, MapIconController> kvp in Components) {
			kvp.Value.Enabled = enabled;
		}
	}

	/// <summary>
	/// Clears Active on icons of one kind, filtered by team and by whether the icon's id matches a
	/// player; an id with no player counts as AI. RemoveInactive later acts on icons still left
	/// inactive.
	/// </summary>
	public static void MarkInactive( IconKind iconKind, MapController.FriendlyType friendFoe = MapController.FriendlyType.Both, MapController.PlayerType playerAI = MapController.PlayerType.Both )
	{
		foreach ( KeyValuePair<int, MapIconController> kvp in Components ) {
			if ( kvp.Value.Kind == iconKind) {

				bool isFriendly = MapController.Instance.IsFriendly( kvp.Value.Control );
				if ( (friendFoe == MapController.FriendlyType.FriendlyOnly && !isFriendly) ||
				     (friendFoe == MapController.FriendlyType.HostileOnly && isFriendly) ) {
					continue;
				}

				GameState.Player p = GameState.Instance.GetPlayerWithId(kvp.Value.Id);
				if ( (playerAI == MapController.PlayerType.PlayerOnly && p == null) ||
				     (playerAI == MapController.PlayerType.AIOnly && p != null) ) {
					continue;
				}

				kvp.Value.Active = false;
			}
		}
	}

	public static void RemoveInactive( IconKind iconKind, MapController.FriendlyType friendFoe = MapController.FriendlyType.Both, MapController.PlayerType playerAI = MapController.PlayerType.Both)
	{
		foreach ( KeyValuePair<int, MapIconController> kvp in Components ) {
			if ( kvp.Value.Kind == iconKind && !kvp.Value.Active ) {

				bool isFriendly = MapController.Instance.IsFriendly( kvp.Value.Control );
				if ( (friendFoe == MapController.FriendlyType.FriendlyOnly && !isFriendly) ||
				     (friendFoe == MapController.FriendlyType.HostileOnly && isFriendly) ) {
					continue;
				}
				
				GameState.Player p = GameState.Instance.GetPlayerWithId(kvp.Value.Id);
				if ( (playerAI == MapController.PlayerType.PlayerOnly && p == null) ||
				     (playerAI == MapController.PlayerType.AIOnly && p != null) ) {
					continue;
				}

				if (kvp.Value.gameObject.GetComponent<IconDestroyBehaviour>() == null) {
					// The null check keeps repeated calls from adding a second
					// IconDestroyBehaviour to an icon already being removed.
					kvp.Value.gameObject.AddComponent<IconDestroyBehaviour>();
				}
			}
		}
	}
	
	/// <summary>
	/// Compares the GameObject name, not the Name text, and returns the first match found in the
	/// dictionary's enumeration order.
	/// </summary>
	public static MapIconController FindIconByName( string name ) {
		foreach ( KeyValuePair<int, MapIconController> kvp in Components ) {
			if ( kvp.Value.name.Equals( name ) ) {
				return kvp.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Components is keyed by IconKey, so the argument must be a key built with IconKey, not a raw
	/// id.
	/// </summary>
	public static MapIconController FindIconById( int id ) {
		if ( Components.ContainsKey(id) ) {
			return Components[id];
		}
		return null;
	}
	
	/// <summary>
	/// Puts the kind in the upper bits and the id in the lower 16. For example Titan (2) with id 5
	/// gives 131072 + 5 = 131077.
	/// </summary>
	public static int IconKey( IconKind kind, int id ) {
		return ((int)kind << 16) + id;
	}
	
	
	public GameObject ElementByKey(string key) {
		if (_elements.ContainsKey(key)) {
			return _elements[key];
		} else {
			return null;
		}
	}
	
	public Vector2 Position {
		get {
			return _position;
		}
		// Records the current on-screen spot and the time, so LateUpdate can ease from there to
		// the new target over iconLerpDuration.
		set {
			_previousPosition = transform.localPosition;
			_position = value;
			_positionTime = Time.realtimeSinceStartup;
		}
	}
	
	public float Direction {
		get {
			// eulerAngles reports z in 0 to 360, so a value of -90 set here reads back as 270.
			return _direction.eulerAngles.z;
		}
		set {
			_previousDirection = transform.localRotation;
			_direction=Quaternion.Euler(0,0,value);
			_directionTime = Time.realtimeSinceStartup;
		}
	}
	
	Vector2 _previousPosition;
	Vector2 _position;
	float _positionTime;
	
	Quaternion _previousDirection;
	Quaternion _direction;
	float _directionTime;
	
	Dictionary<string, GameObject> _elements = new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Only the RGB channels are replaced; the element's current alpha is kept, so fades set
	/// elsewhere survive a recolour.
	/// </summary>
	void SetElementColor(string key, Color c) {
		if ( _elements.ContainsKey(key) ) {
			Color cTmp = c;
			cTmp.a = _elements[key].renderer.material.color.a;
			_elements[key].renderer.material.SetColor("_Color",cTmp);
		}
	}

	public Color GetElementColor(string key) {
		if( _elements.ContainsKey(key) ) {
			return _elements[key].renderer.material.color;
		}
		return new Color(0f,0f,0f,0f);
	}

	/// <summary>
	/// A null texture hides the element. Otherwise it is scaled from pixel size: a 256 by 128
	/// texture gives 256/2048*0.5*100 = 6.25 by 3.125. The renderer is switched on only when
	/// enableIfTexture is set.
	/// </summary>
	void SetElementTexture(string key, Texture2D t,bool enableIfTexture=false) {
		if ( _elements.ContainsKey(key) ) {
			_elements[key].renderer.material.mainTexture = t;
			
			if (t == null) {
				_elements[key].renderer.enabled = false;
			}
			else {
				float width = t.width/2048f*0.5f*100f;
				float height = t.height/2048f*0.5f*100f;
				_elements[key].transform.localScale = new Vector3(width,height,1f);
				if (enableIfTexture) {
					_elements[key].renderer.enabled = true;
				}
			}
		}
	}
	public Color Colour { get; set; }
	
	private bool m_isEnabled;

	public bool Enabled {
		get {
			return m_isEnabled;
		}
		set {
			m_isEnabled = value;
			// Disabling also hides every child MeshRenderer, and LateUpdate skips the icon
			// entirely while it is disabled.
			Visible = m_isEnabled;
		}
	}
	
	public bool Active { get; set; }
	
	private bool m_isVisible;
	public bool Visible {
		get {
			return m_isVisible;
		}
		set {
			m_isVisible = value;
			MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
			for (int i=0;i<renderers.Length;i++) {
				renderers[i].enabled = m_isVisible;
			}
		}
	}
	
	public IconKind Kind { get; private set; }
	
	/// <summary>
	/// If the icons id is for the Player or Titan, Firing is true if the player or Titan is firing
	/// </summary>
	public bool Firing { get; set; }
	
	public bool IsMinion { get; set; }

	public string Name {
		get {
			if ( _elements.ContainsKey("Name") ) {
				return _elements["Name"].GetComponent<LocalizedSpriteText>().Text;
			}
			return null;
		}
		set {
			if ( _elements.ContainsKey("Name") ) {
				_elements["Name"].GetComponent<LocalizedSpriteText>().Text = value;
			}
		}
	}
	
	int m_id = int.MinValue;
	public int Id {
		get {
			return m_id;
		}
		
		// Uses Kind to build the key, so Init must set Kind first. On a duplicate key m_id stays
		// int.MinValue and the icon is not registered.
		private set {
			if ( !Components.ContainsKey(IconKey(Kind, value)) ) {
				m_id = value;
				Components.Add(IconKey(Kind, value), this);
			}
			else {
				Debug.LogWarning("Duplicate iconcontroller key");
			}
		}
	}
	
	public float Scale { get; set; }
	
	public TelneTro.GameState.Team Control { get; set; }
	
	public string Icon { get; private set; }
	
	MapCameraController camController;
	
	void Awake() {
		
		Control = GameState.Team.None;
		// Icons start hidden and idle until a caller enables them.
		Enabled = false;
		
		Scale = MapController.Instance.iconScaleDefault;
	}
	
	void OnDestroy() {
		MapController.Instance.Unfollow(this);
		if ( Components.ContainsKey(IconKey(Kind,Id))) {
			Components.Remove(IconKey(Kind, Id));
		}
	}
	
	void Start() { // Makes sure Awake has finished
		// Requires the icon to sit two levels below a transform that has a child named Camera.
		camController = transform.parent.parent.FindChild("Camera").GetComponent<MapCameraController>();
	}
	
	/// <summary>
	/// The element is keyed by name in _elements, and Add throws if the name is already used.
	/// LateUpdate works with the keys Icon, Direction and Name.
	/// </summary>
	public void AddElement(Object prefab, string name, string layerName, Vector3 offset = default(Vector3)) {
		GameObject element = Instantiate(prefab) as GameObject;
		
		element.transform.parent = transform;
		element.name = name;
		element.layer = LayerMask.NameToLayer(layerName);
		
		element.transform.localScale = Vector3.one;
		element.transform.localPosition = offset;
		element.transform.localRotation = Quaternion.identity;

		element.renderer.material.SetColor("_Color", Color.black);
		
		_elements.Add(name, element);
	}
	
	Vector2 WorldToMap(Vector2 p) {
		return (Vector2)MapController.Instance.WorldToAbsoluteMap(p);
	}
	
	/// <summary>
	/// Jumps straight to the target position and rotation with no easing.
	/// </summary>
	public void Snap() {
		_previousPosition = WorldToMap(_position);
		transform.localPosition = _previousPosition;
		
		_previousDirection = _direction;
		transform.localRotation = _direction;
	}
	
	public void Init(IconKind kind, int id, string icon) {
		Kind = kind;
		Id = id;
		Icon = icon;
	}
	
	void LateUpdate() {
		if ( !Enabled ) {
			return;
		}

		Texture2D t = null;
		// Falls back to the icon's own texture. When no team is set, every icon uses the neutral
		// colour.
		if ( IconDict.ContainsKey(Icon) ) {
			t = IconDict[Icon];
		}
		Colour = MapController.Instance.NeutralColor;
		bool isFriendly = MapController.Instance.IsFriendly(Control);
		if (TelneTro.GameState.Instance.CurrentTeam != TelneTro.GameState.Team.None) {
			if ( isFriendly ) {
				Colour = MapController.Instance.FriendColor;
				if ( Kind == IconKind.Pilot && Id != GameState.Player.CurrentPlayerIndex ) {
					t = IconDict["teammate"];
				} else if ( Kind == IconKind.Titan ) {
					t = IconDict["titan_friendly"];
				}
			} else if ( Control != TelneTro.GameState.Team.None ) {
				// Hostile icons turn red while Firing is set. Otherwise they use the enemy colour.
				Colour = Firing ? MapController.Instance.RedColor : MapController.Instance.EnemyColor;
				if ( Kind == IconKind.Pilot || Kind == IconKind.Titan || Kind == IconKind.Bot ) {
					if ( Kind == IconKind.Titan) {
						t = IconDict["titan_enemy"];
					} else if ( Kind == IconKind.Pilot ) {
						t = IconDict["bot"];
					}
				}
			}
		}
		SetElementTexture("Icon", t);
		SetElementColor("Icon", Colour);
		
		// Progress is elapsed real time over the lerp duration. For example 0.25 s into a 0.5 s
		// duration gives 0.5, halfway to the target. Above 1 the position is no longer written.
		float lerpProgress = (Time.realtimeSinceStartup - _positionTime) / MapController.Instance.iconLerpDuration;
		if ( lerpProgress <= 1f ) {
			transform.localPosition = Vector3.Lerp(_previousPosition, WorldToMap(_position), lerpProgress);
		}
		
		// Approximates the target's world position as the map offset plus the map's world
		// position, keeping the icon's current z, for the viewport test.
		Vector3 pos = new Vector3(
			WorldToMap(_position).x + MapController.Instance.transform.position.x,
			WorldToMap(_position).y + MapController.Instance.transform.position.y,
			transform.position.z
		);
		
		Vector3 viewPoint = camController.camera.WorldToViewportPoint(pos);
		// An icon outside the view is pinned to the nearest edge; a viewport x of 1.3 becomes 1.
		if ( MapController.Instance.iconConstraintsEnabled && (
			viewPoint.x < 0f ||
			viewPoint.x > 1f ||
			viewPoint.y < 0f ||
			viewPoint.y > 1f )
		) {
			viewPoint.x = Mathf.Clamp01(viewPoint.x);
			viewPoint.y = Mathf.Clamp01(viewPoint.y);
			transform.position = camController.camera.ViewportToWorldPoint(viewPoint);
			constrained = true;
		} else if ( constrained ) {
			// Once back in view, the icon snaps to its target and the lerp start is reset, so it
			// does not glide in from the edge.
			transform.localPosition = WorldToMap(_position);
			_previousPosition = WorldToMap(_position);
			constrained = false;
		}
		
		// Gives each kind a fixed z so overlapping icons stack consistently. Pilot has the most
		// negative value, and Hardpoint and unlisted kinds get 0.
		float depth = 0f;
		switch ( Kind ) {
		case IconKind.Pilot:
			depth = -0.25f;
			break;
		case IconKind.Titan:
			depth = -0.2f;
			break;
		case IconKind.Flag:
			depth = -0.15f;
			break;
		case IconKind.Bot:
			depth = -0.125f;
			break;
		case IconKind.Dropship:
			depth = -0.1f;
			break;
		case IconKind.Turret:
			depth = -0.05f;
			break;
		default:
			depth = 0f;
			break;
		}
		if ( depth != transform.localPosition.z ) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, depth);
		}
		
		float rotationProgress = (Time.realtimeSinceStartup - _directionTime) / MapController.Instance.iconLerpDuration;
		if ( rotationProgress <= 1f ) {
			transform.rotation = Quaternion.Slerp(_previousDirection, _direction, rotationProgress);
		}

		// The name label shows only for friendly pilots, or titans, that match a player. A Titan
		// is labelled only while that player is in it.
		bool showName = false;
		if ( Kind == IconKind.Pilot ) {
			GameState.Player p = TelneTro.GameState.Instance.GetPlayerWithId(Id);
			if ( p != null ) {
				SetElementTexture("Direction", IconDict["direction"], true);
				SetElementColor("Direction", MapController.Instance.FriendColor);
				Name = p.CurrentName;
				showName = isFriendly;
			}
		} else if ( Kind == IconKind.Titan ) {
			GameState.Player p = GameState.Instance.GetPlayerWithId(Id);
			if ( p != null && p.InTitan ) {
				SetElementTexture("Direction", IconDict["direction"], true);
				SetElementColor("Direction", MapController.Instance.FriendColor);
				Name = p.CurrentName;
				showName = isFriendly;
			} else {
				SetElementTexture("Direction", null);
			}
		}
		
		Transform nameTransform = transform.FindChild("Name");
		if ( nameTransform != null ) {
			if ( string.IsNullOrEmpty( Name ) ) {
				showName = false;
			}
			nameTransform.gameObject.SetActive(showName);
			if ( showName ) {
				// Resets the label's rotation so it stays upright while the icon itself rotates.
				nameTransform.rotation = Quaternion.identity;
				nameTransform.localScale = new Vector3(MapController.Instance.iconNameScale, MapController.Instance.iconNameScale, 1f);

				SetElementColor("Name", MapController.Instance.FriendColor);

				LocalizedSpriteText textComponent = nameTransform.gameObject.GetComponent<LocalizedSpriteText>();
				// The backing is sized to the text's width plus 0.6 of padding.
				nameTransform.FindChild("BG").localScale = new Vector3(textComponent.TotalWidth + 0.6f, 1, 1);
			}
		}

		if ( MapController.Instance.iconScaleWithZoom ) {
			// The factor is the zoom fraction between the minimum and maximum orthographic size,
			// which Mathf.Lerp clamps to 0 to 1. With Scale 1, factors 0.5 and 1.5 and the camera
			// halfway, the scale is 1.
			float scale = Mathf.Lerp(Scale*MapController.Instance.iconScaleWithZoomMin, Scale*MapController.Instance.iconScaleWithZoomMax, (camController.OrthoSize - camController.MinOrthoSize)/(camController.MaxOrthoSize-camController.MinOrthoSize));
			transform.localScale = new Vector3(scale, scale, 1f);
		}

	}
}
