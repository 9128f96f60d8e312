/*
 * Switches the HUD between a pilot layout and a titan layout by turning two lists of objects on or
 * off and spawning a transition prefab for each direction. It also plays a pilot-arm animation.
 * When that animation ends, the HUD moves to titan mode if a player class is set. RunArmAnimation
 * loads the arm, waits, plays both arm clips, and waits again. It then calls
 * ArmAnimationIsComplete before the caller's callback. The class label is found by name in Start
 * and refilled whenever the class or the language changes.
 */
using System.Collections.Generic;
using BrimeVo;
using TelneTro;
using UIENUMS;
using UnityEngine;

public class UIPilotTitanHudLogic : MonoBehaviour {
	public GameObject pilotToTitanTransitionObjectsPrefab;
	public GameObject titanToPilotTransitionObjectsPrefab;
	public Camera armCamera;
	public GameObject armParent;
	public List<GameObject> pilotHudGos;
	public List<GameObject> titanHudGos;

	public delegate void PostArmAnimationDelegate();

	private WELRITECSpriteText m_playerClassLabel;
	private GameObject m_currentTransitionObjects;

	private static UIPilotTitanHudLogic sUIPilotTitanHudLogic = null;
	
	// Use this for initialization
	void Awake() {
		sUIPilotTitanHudLogic = this;
	}

	public static UIPilotTitanHudLogic Instance {
		get {
			return sUIPilotTitanHudLogic;
		}
	}

	void Start() {
		m_playerClassLabel = GameObject.Find("PlayerClassLabel").GetComponent<WELRITECSpriteText>();
		LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
	}

	// Update is called once per frame
	void Update() {

	}

	/// <summary>
	/// An active arm camera is taken to mean the animation has already run or is running, so the
	/// callback runs at once instead of replaying it.
	/// </summary>
	public void RunArmAnimationIfNotActive(PostArmAnimationDelegate postArmAnimation) {
		if (armCamera.gameObject.activeInHierarchy) {
			postArmAnimation();
		} else {
			RunArmAnimation(postArmAnimation);
		}
	}

	public void RunArmAnimation(PostArmAnimationDelegate postArmAnimation) {
		// The camera is hidden first so the rewound arm is not seen before playback. It is turned
		// back on only inside the delayed request.
		armCamera.gameObject.SetActive(false);

		StartupLoadTexturesController.Instance.LoadPilotArm(delegate {
			Animation armAnimation = armParent.transform.Find("Device_Export_Glow").animation;
			armAnimation.Rewind();
			armParent.animation.Rewind();

			Invoker.Instance.AddForInvokeLater(0.5f, new Invoker.InvokeRequest.FunxRequest(delegate {
				armCamera.gameObject.SetActive(true);

				armAnimation.Play();
				armParent.animation.Play();
				
				Invoker.Instance.AddForInvokeLater(3.5f, new Invoker.InvokeRequest.FunxRequest(delegate {
					// This runs before the caller's callback, so the HUD has already switched and
					// the arm textures are unloaded by the time postArmAnimation runs.
					ArmAnimationIsComplete();
					postArmAnimation();
				}));
			}));
		});
	}

	
	public void ArmAnimationIsComplete() {
		// With no class chosen the pilot HUD stays up. The arm textures are unloaded either way.
		if(GameState.Instance.CurrentPlayerClass != GameState.PlayerClass.None) {
			TransitionToTitan();
		}
		StartupLoadTexturesController.Instance.UnloadPilotArm();
	}

	public void EnsureArmIsOn() {
		TogglePilotHud(true);
		ToggleTitanHud(false);
	}

	public void DisableHuds() {
		TogglePilotHud(false);
		ToggleTitanHud(false);
		
		// Instantiate names copies with a "(Clone)" suffix, so these searches find transitions
		// spawned by the two Transition methods and abort any still in the scene.
		if(GameObject.Find("TitanToPilotTransitionObjectsPrefab(Clone)") != null) {
			GameObject.Find ("TitanToPilotTransitionObjectsPrefab(Clone)").GetComponent<TitanToPilotTransition>().Abort();
		}
		if(GameObject.Find("PilotToTitanTransitionObjectsPrefab(Clone)") != null) {
			GameObject.Find ("PilotToTitanTransitionObjectsPrefab(Clone)").GetComponent<PilotToTitanTransition>().Abort();
		}
	}

	public void RemoveArm() {
		TogglePilotHud(false);
	}
	
	public void PlayerClassChanged(GameState.PlayerClass newClass) {
		// A class of None leaves the label untouched. The localized template is filled with the
		// localized class name. If the template lookup gives null, the label is set to null.
		if(newClass!= GameState.PlayerClass.None) {
			string text = LocalizationManager.Instance.GetStringByTag("TITAN SPEC V6.3");
			if(text != null) {
				text = string.Format(text, LocalizationManager.Instance.GetStringByTag(newClass.ToString()));
			}
			m_playerClassLabel.Text = text;
		}
	}

	private void LocalizationLanguageChanged(Language lang) {
		PlayerClassChanged(GameState.Instance.CurrentPlayerClass);
	}

	public void TransitionToPilot() {
		// The outgoing objects are not destroyed here. They are handed to the new
		// TitanToPilotTransition through OldTransitionObjects.
		GameObject tempTransitionGameObject = m_currentTransitionObjects;
		
		m_currentTransitionObjects = Instantiate(titanToPilotTransitionObjectsPrefab) as GameObject;
		UIScaleAspect.getInstance().Apply(m_currentTransitionObjects);

		TitanToPilotTransition titanToPilotTransition= m_currentTransitionObjects.GetComponent<TitanToPilotTransition>();
		titanToPilotTransition.OldTransitionObjects = tempTransitionGameObject;

		const bool turnOnTitanHud = false;
		ToggleTitanHud(turnOnTitanHud);
		TogglePilotHud(!turnOnTitanHud);
	}

	public void TransitionToTitan() {
		// Unlike TransitionToPilot, this method destroys the previous transition objects at once
		// instead of passing them on.
		if(m_currentTransitionObjects != null) {
			Destroy(m_currentTransitionObjects);
		}

		m_currentTransitionObjects = Instantiate(pilotToTitanTransitionObjectsPrefab) as GameObject;
		UIScaleAspect.getInstance().Apply(m_currentTransitionObjects);

		const bool turnOnTitanHud = true;
		ToggleTitanHud(turnOnTitanHud);
		TogglePilotHud(!turnOnTitanHud);
	}

	private void ToggleTitanHud(bool turnOnHud) {
		foreach(GameObject titanHudGo in titanHudGos) {
			titanHudGo.SetActive(turnOnHud);
		}
	}

	private void TogglePilotHud(bool turnOnHud) {
		foreach(GameObject pilotHudGo in pilotHudGos) {
			pilotHudGo.SetActive(turnOnHud);
		}
	}
}
