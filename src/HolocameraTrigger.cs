using UnityEngine;

/// <summary>
/// Expects a Holocamera on the same GameObject.
/// </summary>
public class HolocameraTrigger : MonoBehaviour {
	
	private Holocamera holocameraScript; 					//Used to grab the power of the current distortion
	
	private void Start()
	{
		holocameraScript = GetComponent<Holocamera>();
		SetupPanelDelegates();
	}

	public void triggerFullScreenDistortion()				// Handles the function call and switching the distortion on to the holocamera
	{
		// Enabling comes first because Holocamera turns itself off after each burst.
		holocameraScript.enabled=true;
		holocameraScript.fullScreenDistortion();
	}
	
	/// <summary>
	/// The transition is ignored; this signature only matches the EZ GUI start delegate.
	/// </summary>
	public void triggerFullScreenDistortion(EZTransition transition)	// Overrode function based on the EZTransition delegates
	{
		holocameraScript.enabled=true;
		holocameraScript.fullScreenDistortion();
	}
	
	public void triggerMinorFullScreenDistortion(EZTransition transition) // Main Menu delegate for distortion
	{
		holocameraScript.enabled=true;
		holocameraScript.minorFullScreenDistortion();
	}
	
	private void SetupPanelDelegates() // Setting up delegate for panels;
	{
		// Only panels that exist at Start are hooked here; panels created later need
		// AddPanelDelegate.
		UIPanel[] panels = FindObjectsOfType<UIPanel>();
		for (int i = 0; i < panels.Length; i++)
		{
			// TitansPanelRT gets the quarter-strength burst and XBConnectionDropdownPanel gets
			// none.
			if(panels[i].name == "TitansPanelRT")
			{
				panels[i].GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(triggerMinorFullScreenDistortion);
			}
			else	if(panels[i].name != "XBConnectionDropdownPanel")
			{
				panels[i].GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(triggerFullScreenDistortion);
			}
		}
	}
	
	public void AddPanelDelegate(UIPanel panel)
	{
		panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(triggerFullScreenDistortion);
	}
}
