/*
 * Drives an orthographic map camera that eases toward the focus target kept by the sibling
 * MapCameraFocus component, then clamps zoom and position to the map every LateUpdate. Follow
 * either attaches the focus to an object or picks the icon under a viewport point, falling back to
 * a bare position. Zoom, pan and momentum only change size or position; Constrain corrects the
 * result afterwards. Reset must run first, since until then the base size is zero and both size
 * limits are zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MapCameraFocus))]
public class MapCameraController : MonoBehaviour {
    /// <summary>
    /// Base size that both limits scale; it is written only through the MaxOrthoSize setter.
    /// </summary>
    private float m_maxOrtho;

    private MapCameraFocus _cameraFocus;
    public float minCameraOrthoScale=1.0f;
    public float maxCameraOrthoScale=1.0f;
	public float MinOrthoSize { get { return (m_maxOrtho * minCameraOrthoScale); } }
    /// <summary>
    /// The setter stores the raw base while the getter scales it, so setting 10 with
    /// maxCameraOrthoScale 1.5 reads back 15.
    /// </summary>
    public float MaxOrthoSize {
        get {
            return (m_maxOrtho * maxCameraOrthoScale);
        } 
        private set { 
            m_maxOrtho=value; 
        }
    }

    public float OrthoSize {
        get {
            return camera.orthographicSize;
        }
        private set {
            camera.orthographicSize=value;
        }
    }

    public Vector3 Position {
        get {
            return transform.localPosition;
        }
        private set {
            transform.localPosition=value;
        }
    }

    private Vector2 _momentum=Vector2.zero;
    public Vector2 Momentum {
        get {
            return _momentum;
        }
        set {
            _momentum=value;
        }
    }

    public float followPanSpeed=5.0f;
    public float zoomDuration=0.5f;
    public float pinchSpeed=2;
    public float panSpeed=20;
    public float overScan=1.0f;
    public MapCameraFocus CameraFocus {
        get { return _cameraFocus; }
        private set { _cameraFocus = value; }
    }

    void Awake() {
        CameraFocus=gameObject.GetComponent<MapCameraFocus>();
    }
	
	void LateUpdate () {
		// Target is the helper object, so its parent is the followed object; once that icon's
		// "Icon" element fades to alpha zero or below, the focus is released.
		if (CameraFocus.Target!=null) {
		    if (CameraFocus.Target.transform.parent!=null) {
		        MapIconController mic=CameraFocus.Target.transform.parent.gameObject.GetComponent<MapIconController>();
		        if (mic!=null && mic.GetElementColor("Icon").a<=0.0f) {
		            CameraFocus.OnObject(null);
		        }
		    }
		    
		    if (CameraFocus.Target!=null) {
        		// Moves a fixed fraction of the remaining gap each frame: with followPanSpeed 5 at
        		// 60 fps about 8.3 percent, giving an eased approach.
        		var delta=CameraFocus.Position-Position;
        		transform.Translate(new Vector3(delta.x*followPanSpeed*Time.deltaTime,delta.y*followPanSpeed*Time.deltaTime,0));
            }
		}		
        // Runs even without a target, so pans and zooms applied elsewhere are clamped here.
        Constrain();
    }

    public void Reset(float maxSize) {
        camera.isOrthoGraphic=true;
        MaxOrthoSize=maxSize;
        OrthoSize=MaxOrthoSize/2.0f;
        Position=new Vector3(0,0,Position.z);
        CameraFocus.OnObject(null);
    }

    public void Follow(GameObject go) {
        CameraFocus.OnObject(go);
        MapController.Instance.OnFollow();
    }

    public void Follow(Vector2 position) {
        // The viewport point (0 to 1 on each axis) becomes an offset from the map's world
        // position, matching the icons' local positions.
        var delta=(camera.ViewportToWorldPoint(position)-MapController.Instance.transform.position);
        delta.z=0;
        float mindist=Mathf.Infinity;
        GameObject nearestIcon=null;
        foreach (KeyValuePair<int, MapIconController> icon in MapIconController.Components) {
            MapIconController mic=icon.Value;
            float dist=(delta-mic.gameObject.transform.localPosition).sqrMagnitude;
            if(dist<mindist) {
                mindist=dist;
                nearestIcon=mic.ElementByKey("Icon");
            }
        }
        if (nearestIcon!=null) {
            // The box uses the icon renderer's extents with a depth of 10, so only x and y decide
            // the hit.
            if (new Bounds(nearestIcon.renderer.bounds.center,new Vector3(nearestIcon.renderer.bounds.extents.x*2.0f,nearestIcon.renderer.bounds.extents.y*2.0f,10)).Contains(delta+MapController.Instance.transform.position)) {
                CameraFocus.OnObject(nearestIcon.transform.parent.gameObject);            
            }
            else {
                CameraFocus.OnPosition(delta);
            }
        }
        else {
            CameraFocus.OnPosition(delta);
        }
        MapController.Instance.OnFollow();
    }

    public IEnumerator ZoomAbs() {
        float targetSize=MaxOrthoSize;
        // toggle the zoom - purposfully asymmetric.
        if (OrthoSize>MinOrthoSize+0.1f) {
            // returning to min
            targetSize=MinOrthoSize;
        }
        
        float initialSize=OrthoSize;
        float t=0;
        while (t<zoomDuration) {
            t=t+Time.deltaTime;
            // Mathf.Lerp clamps its parameter to 1, so the last frame lands exactly on targetSize.
            OrthoSize=Mathf.Lerp(initialSize,targetSize,t/zoomDuration);
            yield return null;
        }
    }

    public void ZoomRel(Vector2 delta) {
        // delta.x acts as a pinch ratio: 1 keeps the size, and 0.9 with pinchSpeed 2 gives 1.2,
        // enlarging the view by 20 percent.
        float amount=1+(1-delta.x)*pinchSpeed;

        OrthoSize=OrthoSize*amount;
    }

    public void MoveRel(Vector2 delta) {
        transform.Translate(new Vector3(-delta.x*panSpeed,-delta.y*panSpeed,0));
    }

    public IEnumerator ApplyMomentum() {
        // Decays 5 percent per frame, so a magnitude of 1 takes about 180 frames to stop.
        while (Momentum.magnitude>0.0001f) {
            Momentum=Momentum*0.95f;
            transform.Translate(new Vector3(-Momentum.x*panSpeed,-Momentum.y*panSpeed,0));            
            yield return null;
        }
        Momentum=Vector2.zero;
    }

    private void Constrain() {
        OrthoSize=Mathf.Clamp(OrthoSize,MinOrthoSize,MaxOrthoSize);
        // OrthoSize is half the view height and is used for both axes; with map width 20, size 4
        // and overScan 1, x is limited to plus or minus 6.
        Vector2 limits=new Vector2(Mathf.Abs(0.5f*MapController.Instance.MapWidth -OrthoSize*overScan),Mathf.Abs(0.5f*MapController.Instance.MapHeight - OrthoSize*overScan));
        Position=new Vector3(Mathf.Clamp(Position.x,-limits.x,limits.x),Mathf.Clamp(Position.y,-limits.y,limits.y),Position.z);
    }
}
