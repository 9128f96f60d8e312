using UnityEngine;
using TelneTro;

/// <summary>
/// Singleton dialog that reuses one panel for every layout. Each ShowDialog call overwrites the
/// callbacks, layout and texts left by the previous call.
/// </summary>
public class UIGenericDialog : MonoBehaviour
{
	public UIPanelManager uiDialogPanelManager = null;
	public UIPanelManager loginSubscreenPanelManager = null;

	public UIPanel genericDialog = null;
	public WELRITECSpriteText primaryText = null;

	public WELRITECSpriteText secondaryText = null;
	public WELRITECSpriteText tertiaryText = null;

	private WELRITECSpriteText m_buttonTextLeft = null;
	private WELRITECSpriteText m_buttonTextRight = null;

	public GameObject singleButtonGO = null;
	public GameObject dualButtonGO = null;
	public GameObject closeButtonGO = null;
	public GameObject spinnerParentGO = null;
	public GameObject quadBlockGO = null;
	public GameObject xboxIconGO = null;

	public enum DialogLayout
	{
		SingleTextSingleButton = 0,
		SingleTextDualButton,
		SingleTextSpinner,
		SingleTextSingleButtonSpinner,
		DualTextSingleButton,
		TripleTextIconSingleButton
	}
	private DialogLayout m_layout = DialogLayout.SingleTextSingleButton;

	public delegate void ButtonCallbackDelegate();
	private ButtonCallbackDelegate m_buttonLeftCallback = null;
	private ButtonCallbackDelegate m_buttonRightCallback = null;
	private ButtonCallbackDelegate m_buttonCloseCallback = null;

	private bool m_dismissOnButton = false;

	private UIPanelManager m_dialogPanelManager = null;

	private float m_lastTime = 0.0f;

	private float m_initialTextSize = 0.6f;
	private bool m_quadState = true;
	private float m_initialQuadWidth = 0.25f;
	private float m_initialQuadHeight = 0.5f;

	private float m_spinnerSize = 0.8125f;
	private float m_xboxIconSize = 0.3854196f;
	private float m_componentGap = 0.5f;


	// singleton
	private static UIGenericDialog sUIGenericDialog = null;
	private UIGenericDialog() { }
	public static UIGenericDialog Instance
	{
		get { return sUIGenericDialog; }
	}
	private void Awake()
	{
		// Instance stays null until this object has awoken, and a later instance replaces the
		// earlier one.
		sUIGenericDialog = this;
	}

	private void Start()
	{
		// Baseline for SetupQuadBlock: the quad is scaled by the current character size divided by
		// this value.
		m_initialTextSize = primaryText.characterSize;
		
		Camera.main.GetComponent<HolocameraTrigger>().AddPanelDelegate(genericDialog);
	}

	public bool IsShowingDialog()
	{
		// are we part of a panel manager, and currently showing?
		return m_dialogPanelManager != null && m_dialogPanelManager.CurrentPanel == genericDialog;
	}

	public bool IsShowingMoreThanOneButton()
	{
		return dualButtonGO.activeInHierarchy;
	}

	public void Update()
	{
		if (IsShowingDialog())
		{
			float curTime = Time.time;
			// The block blinks only while the dialog is the current panel. It is on for half a
			// second and off for half a second.
			if (curTime - m_lastTime >= 0.5f)
			{
				toggleQuadBlock();
				m_lastTime = curTime;
			}
		}
	}

	private void toggleQuadBlock()
	{
		m_quadState = m_quadState ? false : true;

		quadBlockGO.SetActive(m_quadState);
	}
	
	/// <summary>
	/// Uses the default dialog text colour. If a layout shows the secondary or tertiary line and
	/// the caller passes no string for it, that line displays ERROR.
	/// </summary>
	public void ShowDialog(UIPanelManager parentPanelManager, DialogLayout dialogLayout, string primaryTextStr, bool forceCapitalizationOnPrimaryText,
									string buttonLeftText, ButtonCallbackDelegate buttonLeftCallback, string buttonRightText = null, ButtonCallbackDelegate buttonRightCallback = null,
									ButtonCallbackDelegate closeButtonCallback = null, bool dismissOnButton = true, bool useDimOutBackground = false, string secondaryTextStr = "ERROR", string tertiaryTextStr = "ERROR"
	)
	{
		ShowDialog(parentPanelManager, dialogLayout, primaryTextStr, forceCapitalizationOnPrimaryText, buttonLeftText, buttonLeftCallback, buttonRightText, buttonRightCallback,
							closeButtonCallback, dismissOnButton, useDimOutBackground, TFConfig.GENERIC_DIALOG_TEXT_COLOR, secondaryTextStr, tertiaryTextStr);
	}

	public void ShowDialog(UIPanelManager parentPanelManager, DialogLayout dialogLayout, string primaryTextStr, bool forceCapitalizationOnPrimaryText,
									string buttonLeftText, ButtonCallbackDelegate buttonLeftCallback, string buttonRightText, ButtonCallbackDelegate buttonRightCallback,
									ButtonCallbackDelegate closeButtonCallback, bool dismissOnButton, bool useDimOutBackground, Color textColor, string secondaryTextStr = "ERROR", string tertiaryTextStr = "ERROR"
	)
	{
		// if we're changing our dialog panel manager, we need to remove ourself from the previous manager
		if (m_dialogPanelManager != parentPanelManager)
		{
			// The panel can belong to only one manager at a time, so detach it from the old
			// manager first. parentPanelManager must not be null here.
			if (m_dialogPanelManager != null)
			{
				m_dialogPanelManager.RemoveChild(genericDialog.gameObject);
			}
			m_dialogPanelManager = parentPanelManager;
			m_dialogPanelManager.MakeChild(genericDialog.gameObject);
		}

		primaryText.color = textColor;
		// The blinking block takes the text colour.
		quadBlockGO.renderer.material.SetColor("_Color", textColor);

		m_buttonLeftCallback = buttonLeftCallback;
		m_buttonRightCallback = buttonRightCallback;
		m_buttonCloseCallback = closeButtonCallback;
		m_dismissOnButton = dismissOnButton;

		// Must be set before the activation below and before SetupDialogContents, which both read
		// it.
		m_layout = dialogLayout;

		// primary text display properties based on dialog layout
		primaryText.ForceCaps = forceCapitalizationOnPrimaryText;

		// handle the dialog layout appropriately
		xboxIconGO.SetActive(m_layout == DialogLayout.TripleTextIconSingleButton);
		// The spinner shows only for the two spinner layouts. The single button shows for every
		// SingleButton layout, and the dual buttons only for SingleTextDualButton.
		// SingleTextSpinner shows no button.
		spinnerParentGO.SetActive(m_layout == DialogLayout.SingleTextSingleButtonSpinner || m_layout == DialogLayout.SingleTextSpinner);
		singleButtonGO.SetActive(m_layout == DialogLayout.DualTextSingleButton || m_layout == DialogLayout.TripleTextIconSingleButton
									|| m_layout == DialogLayout.SingleTextSingleButton || m_layout == DialogLayout.SingleTextSingleButtonSpinner);
		dualButtonGO.SetActive(m_layout == DialogLayout.SingleTextDualButton);
		secondaryText.gameObject.SetActive(m_layout == DialogLayout.DualTextSingleButton || m_layout == DialogLayout.TripleTextIconSingleButton);
		tertiaryText.gameObject.SetActive(m_layout == DialogLayout.TripleTextIconSingleButton);
		
		// setup close button
		SetupCloseButton();

		// text for the buttons
		UIBtnChangePanel pButtonLeft = null;
		UIBtnChangePanel pButtonRight = null;

		// Which buttons get wired depends on which texts are null, not on the layout. The layout
		// and the button texts must agree, or the wired button may not be the one shown.
		if (buttonLeftText != null)
		{
			// if there is right button text, we assume a dual button layout
			if (buttonRightText != null)
			{
				pButtonLeft = dualButtonGO.transform.Find("ButtonLeft").GetComponent<UIBtnChangePanel>();
				pButtonRight = dualButtonGO.transform.Find("ButtonRight").GetComponent<UIBtnChangePanel>();

				pButtonRight.SetValueChangedDelegate(RightButtonChanged);

				m_buttonTextRight = pButtonRight.transform.Find("control_text").GetComponent<WELRITECSpriteText>();
				m_buttonTextRight.Text = buttonRightText;
			}
			// otherwise it's a single button dialog
			else
			{
				pButtonLeft = singleButtonGO.transform.Find("Button").GetComponent<UIBtnChangePanel>();

				// Clear the reference so a stale right label from an earlier dialog is not
				// resized.
				m_buttonTextRight = null;
			}

			pButtonLeft.SetValueChangedDelegate(LeftButtonChanged);

			m_buttonTextLeft = pButtonLeft.transform.Find("control_text").GetComponent<WELRITECSpriteText>();
			m_buttonTextLeft.Text = buttonLeftText;

			// if there is left and right button text, we want to size them consistently
			if (buttonRightText != null)
			{
				// Needs both label references, which only the dual branch assigns.
				MatchButtonTextSize();
			}
		}
		// otherwise, we presume this is a spinner layout if there's no button text
		else
		{
			m_buttonTextLeft = null;
			m_buttonTextRight = null;
		}

		// primary text string is basically always set
		if (primaryTextStr != null)
		{
			primaryText.Text = primaryTextStr;
		}

		// secondary text can be empty, as in the Dual and Triple Text layouts
		if (secondaryTextStr != null)
		{
			secondaryText.Text = secondaryTextStr;
		}
		// tertiary text given for only for the icon dialog type
		if (tertiaryTextStr != null)
		{
			tertiaryText.Text = tertiaryTextStr;
		}
		
		// position both the components and the quad block based on the layout of text and space requirements
		SetupDialogContents();
		
		// turn off arm buttons if requested
		if (useDimOutBackground && ArmDeviceSetup.getInstance() != null)
		{
			ArmDeviceSetup.getInstance().DisableButtons();
		}

		// bring in the dialog
		m_dialogPanelManager.BringIn(genericDialog);

		// make sure we're still enabled, just in case
		genericDialog.gameObject.SetActive(true);
		
		// make sure our dialog panel is set to render on top of everything
		Vector3 tempPos = genericDialog.transform.localPosition;
		tempPos.z = -10f;
		genericDialog.transform.localPosition = tempPos;
	}

	public void ShowButtonDialog(UIPanelManager parentPanelManager, string textStr, 
									string buttonLeftText, ButtonCallbackDelegate buttonLeftCallback, string buttonRightText = null, ButtonCallbackDelegate buttonRightCallback = null,
									ButtonCallbackDelegate closeButtonCallback = null, bool dismissOnButton = true, bool useDimOutBackground = false)
	{
		// The layout follows from the right text: non-null means two buttons.
		ShowDialog(parentPanelManager, (buttonRightText != null) ? DialogLayout.SingleTextDualButton : DialogLayout.SingleTextSingleButton, textStr, true,
					buttonLeftText, buttonLeftCallback, buttonRightText, buttonRightCallback,
					closeButtonCallback, dismissOnButton, useDimOutBackground);
	}

	public void ShowSpinnerDialog(UIPanelManager parentPanelManager, string textStr, ButtonCallbackDelegate closeButtonCallback = null, bool dismissOnButton = true, bool useDimOutBackground = false)
	{
		// No button texts, so no buttons are wired. If closeButtonCallback is null the close
		// button is hidden too, and only a Dismiss call closes this dialog.
		ShowDialog(parentPanelManager, DialogLayout.SingleTextSpinner, textStr, true, null, null, null, null, closeButtonCallback, dismissOnButton, useDimOutBackground);
	}

	public void Dismiss()
	{
		// Does nothing when the dialog is not current, so a second call is a no-op.
		if (IsShowingDialog())
		{
			m_dialogPanelManager.Dismiss();
			
			// ensure back button get restored if they are
			if (ArmDeviceSetup.getInstance() != null)
			{
				ArmDeviceSetup.getInstance().RestoreArmButtons();
			}
		}
	}

	private void SetupCloseButton()
	{
		// With no close callback the button is hidden and, if it has a collider, not clickable.
		// The renderer is assumed present.
		closeButtonGO.renderer.enabled = (m_buttonCloseCallback != null);
		if (closeButtonGO.collider != null)
		{
			closeButtonGO.collider.enabled = (m_buttonCloseCallback != null);
		}

		UIBtnChangePanel closeBtn = closeButtonGO.GetComponent<UIBtnChangePanel>();
		if (closeBtn != null)
		{
			closeBtn.SetValueChangedDelegate(CloseButtonChanged);
		}
	}

	private void SetupDialogContents()
	{
		// scale and position the components

		// spinner dialog component positioning
		if (m_layout == DialogLayout.SingleTextSpinner || m_layout == DialogLayout.SingleTextSingleButtonSpinner)
		{
			// show spinner and text
			float primaryTextHeight = primaryText.characterSize * primaryText.lineSpacing * primaryText.GetDisplayLineCount();
			// Centres the group on 0, with the text on top, the spinner below and the gap between
			// them. Example: a 2-line text at size 0.6 with spacing 1 is 1.2 high. The group is
			// 0.8125 + 0.5 + 1.2 = 2.5125, so the text goes to 0.65625 and the spinner to -0.85.
			float groupHeight = m_spinnerSize + m_componentGap + primaryTextHeight;
			float primaryTextTopOffset = 0.5f * (groupHeight - primaryTextHeight);
			float spinnerTopOffset = 0.5f * (m_spinnerSize - groupHeight);

			primaryText.transform.localPosition = new Vector3(0, primaryTextTopOffset, 0);
			spinnerParentGO.transform.localPosition = new Vector3(0, spinnerTopOffset, 0);
		}
		// text dialog with two entries
		else if (m_layout == DialogLayout.DualTextSingleButton)
		{
			float primaryTextHeight = primaryText.characterSize * primaryText.lineSpacing * primaryText.GetDisplayLineCount();
			float secondaryTextHeight = secondaryText.characterSize * secondaryText.lineSpacing * secondaryText.GetDisplayLineCount();
			// Same centring, with the primary text on top, the secondary text at the bottom and
			// one gap between them.
			float groupHeight = m_componentGap + primaryTextHeight + secondaryTextHeight;
			float primaryTextTopOffset = 0.5f * (groupHeight - primaryTextHeight);
			float secondaryTextTopOffset = 0.5f * (secondaryTextHeight - groupHeight);

			primaryText.transform.localPosition = new Vector3(0, primaryTextTopOffset, 0);
			secondaryText.transform.localPosition = new Vector3(0, secondaryTextTopOffset, 0);
		}
		// text dialog with two entries given icon above (xbox icon)
		else if (m_layout == DialogLayout.TripleTextIconSingleButton)
		{
			float primaryTextHeight = primaryText.characterSize * primaryText.lineSpacing * primaryText.GetDisplayLineCount();
			float secondaryTextHeight = secondaryText.characterSize * secondaryText.lineSpacing * secondaryText.GetDisplayLineCount();
			float tertiaryTextHeight = tertiaryText.characterSize * tertiaryText.lineSpacing * tertiaryText.GetDisplayLineCount();
			// Four components with three gaps: icon at the top, then primary, then secondary, with
			// tertiary at the bottom. Each offset steps down by half of each neighbour's height
			// plus a gap.
			float groupHeight = 3 * m_componentGap + m_xboxIconSize + primaryTextHeight + secondaryTextHeight + tertiaryTextHeight;
			float xboxIconTopOffset = 0.5f * (groupHeight - m_xboxIconSize);
			float primaryTextTopOffset = xboxIconTopOffset - (0.5f * (m_xboxIconSize + primaryTextHeight) + m_componentGap);
			float secondaryTextTopOffset = primaryTextTopOffset - (0.5f * (primaryTextHeight + secondaryTextHeight) + m_componentGap);
			float tertiaryTextTopOffset = 0.5f * (tertiaryTextHeight - groupHeight);

			xboxIconGO.transform.localPosition = new Vector3(0, xboxIconTopOffset, 0);
			primaryText.transform.localPosition = new Vector3(0, primaryTextTopOffset, 0);

			secondaryText.transform.localPosition = new Vector3(0, secondaryTextTopOffset, 0);
			tertiaryText.transform.localPosition = new Vector3(0, tertiaryTextTopOffset, 0);
		}
		// single text dialog- not explicitly handled
		else
		{
			// All other layouts centre the primary text at the origin.
			primaryText.transform.localPosition = new Vector3(0, 0, 0);
		}

		// setup the cover quad underlay to match text size
		SetupQuadBlock();
	}

	private void SetupQuadBlock()
	{
		// we need to scale the block to match the text size on first character line (scaled by relative text size)
		float relativeScale = primaryText.characterSize / m_initialTextSize;
		// Example: a character size of 0.3 against a baseline of 0.6 gives 0.5, so the block is
		// 0.125 by 0.25.
		Vector3 quadBlockScale = new Vector3(m_initialQuadWidth * relativeScale, m_initialQuadHeight * relativeScale, 1);
		// we need to position the block with the center of mass top-left of the text
		Vector3 textTopLeftPos = primaryText.GetInsertionPointPos(0);
		// Places the block one block-width left of the first character and raises it by 0.635 of
		// the character size. Position is set in world space while scale is local.
		Vector3 quadBlockPos = new Vector3(textTopLeftPos.x - quadBlockScale.x, (textTopLeftPos.y + primaryText.characterSize * 0.635f /*offset*/), textTopLeftPos.z);

		quadBlockGO.transform.localScale = quadBlockScale;
		quadBlockGO.transform.position = quadBlockPos;
	}

	private void MatchButtonTextSize()
	{
		// if our left text is smaller, make the right text match
		if (m_buttonTextLeft.characterSize < m_buttonTextRight.characterSize)
		{
			m_buttonTextRight.SetCharacterSize(m_buttonTextLeft.characterSize);
		}

		// otherwise the right smaller, so make the left match
		else if (m_buttonTextLeft.characterSize > m_buttonTextRight.characterSize)
		{
			m_buttonTextLeft.SetCharacterSize(m_buttonTextRight.characterSize);
		}
	}

	private void LeftButtonChanged(IUIObject obj)
	{
		if (ArmDeviceSetup.getInstance() != null)
		{
			ArmDeviceSetup.getInstance().RestoreArmButtons();
		}

		// Dismiss runs after the callback and reads m_dismissOnButton then. If the callback calls
		// ShowDialog again, its new setting decides.
		if (m_buttonLeftCallback != null)
		{
			m_buttonLeftCallback();
		}

		// do we want to dismiss?
		if (m_dismissOnButton)
		{
			Dismiss();
		}
	}

    public void BackOutOfDialog()
    {
        // defaults to left
        if ( IsShowingMoreThanOneButton() )
        {
            LeftButtonChanged( null );
        }
        else
        {
            Dismiss();
        }
    }

    private void RightButtonChanged(IUIObject obj)
	{
		if (ArmDeviceSetup.getInstance() != null)
		{
			ArmDeviceSetup.getInstance().RestoreArmButtons();
		}

		if (m_buttonRightCallback != null)
		{
			m_buttonRightCallback();
		}

		// do we want to dismiss?
		if (m_dismissOnButton)
		{
			Dismiss();
		}
	}

	private void CloseButtonChanged(IUIObject obj)
	{
		if (ArmDeviceSetup.getInstance() != null)
		{
			ArmDeviceSetup.getInstance().RestoreArmButtons();
		}

		// do we want to dismiss?
		if (m_dismissOnButton)
		{
			Dismiss();
		}

		if (m_buttonCloseCallback != null)
		{
			m_buttonCloseCallback();
		}
	}
	
}
