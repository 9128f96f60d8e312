/*
 * Holds one helper object as the camera target: OnObject parents it at another object's origin so
 * it tracks it, OnPosition detaches it at a fixed point, and null releases it. Position reports
 * the followed parent's local position, else the helper's own.
 */
using UnityEngine;

public class MapCameraFocus : MonoBehaviour {
    private GameObject _targetObject;
    public GameObject Target {
        get { return _target; }
        private set { _target = value; }
    }
    private GameObject _target;

    public Vector3 Position {
        get { if (Target!=null) { if (Target.transform.parent!=null) { return Target.transform.parent.localPosition;} else {return Target.transform.localPosition;} } else { return Vector3.zero;}}
    }
    void Awake() {
        _targetObject=new GameObject("targetObject");
    }

    public void OnObject(GameObject go) {
        // The helper is recreated if it was destroyed, for example along with a former parent.
        if (_targetObject==null) { _targetObject=new GameObject("targetObject"); }
        if (go!=null) {
            _targetObject.transform.parent=go.transform;
            _targetObject.transform.localPosition=Vector3.zero;
            Target=_targetObject;
        } else { // release it
            _targetObject.transform.parent=null;
            Target=null;
        }
    }

    public void OnPosition(Vector2 position) {
        if (_targetObject==null) { _targetObject=new GameObject("targetObject"); }
        _targetObject.transform.parent=null;
        // With no parent, this world position equals the local position that Position reads.
        _targetObject.transform.position=position;
        Target=_targetObject;
	}
}
