using UnityEngine;

public class DismissSummaryButtons : MonoBehaviour 
{
	private UIPanelManager summaryButtonsPanelManager;
	
	// Use this for initialization
	void Start () 
	{
		// Requires an object named "UISummaryButtonsPanelManager" in the scene at Start. Pressing
		// this button dismisses that panel manager.
		summaryButtonsPanelManager = GameObject.Find("UISummaryButtonsPanelManager").GetComponent<UIPanelManager>();
		GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DismissSummary);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	private void DismissSummary(IUIObject obj)
	{
		summaryButtonsPanelManager.Dismiss();
	}
}
