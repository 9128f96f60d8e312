/*
 * Drives the controls help panel, which draws a controller picture with localized labels for one
 * of twelve button layouts or one of four stick layouts. A single index, m_xboxConfig, picks what
 * is drawn: 0 to 11 are button layouts and 12 to 15 are stick layouts, with STICK_CONFIG_OFFSET as
 * the dividing value. The player's chosen layouts arrive through ControlsChanged, the panel's
 * arrow buttons browse styles and flip between the button and stick views, and each change is
 * shown by ResetControls, which discards the previous controller clones through ClearUI and
 * rebuilds them from the prefabs. Start must run before any redraw, because it fills the panel and
 * label references that ResetControls writes to.
 */
using UnityEngine;

namespace TelneTro
{
    public class TelneTroHelpControls : MonoBehaviour
    {
        /// <summary>
        /// Stick layouts are numbered from this value so one int can hold either kind: below 12 is
        /// a button layout, 12 to 15 a stick layout. Because 12 is a multiple of 4, the style
        /// handlers can take the index % 4 and add 12 back without shifting the cycle, e.g. 13
        /// gives (13 + 1) % 4 + 12 = 14.
        /// </summary>
        private const int STICK_CONFIG_OFFSET = 12;

        /// <summary>
        /// Root of the panel hierarchy, found by path in Start; every later panel lookup, including
        /// the two placement transforms ResetControls parents its clones under, is made relative to
        /// it.
        /// </summary>
        private GameObject m_panelTransformGroup;

        /// <summary>
        /// Prefab for the controller picture; ResetControls clones it on each redraw and changes
        /// only the clone's material texture, so the prefab itself is not altered here.
        /// </summary>
        public GameObject controllerQuad;
        /// <summary>
        /// Clone of controllerQuad owned by this component; ClearUI destroys it before the next
        /// clone is made, so clones do not pile up across redraws.
        /// </summary>
        private GameObject controllerQuadInstance;
        /// <summary>
        /// Prefab holding the D-pad quads that ResetControls finds by the child names Up, Left and
        /// Down; its clone is hidden whenever a stick layout is shown.
        /// </summary>
        public GameObject dPadButtonContainer;
        private GameObject dPadButtonContainerInstance;
        private GameObject nextControllerButton;
        private GameObject previousControllerButotn;

        // Font SpriteText's
        private WELRITECSpriteText m_controllerButtonLT;
        private WELRITECSpriteText m_controllerButtonLB;
        private WELRITECSpriteText m_controllerButtonLeftStick;
        private WELRITECSpriteText m_controllerButtonDPad;
        private WELRITECSpriteText m_controllerButtonDPadUp;
        private WELRITECSpriteText m_controllerButtonDPadLeft;
        private WELRITECSpriteText m_controllerButtonDPadDown;
        private WELRITECSpriteText m_controllerButtonDPadRight;
        private WELRITECSpriteText m_controllerButtonBack;
        private WELRITECSpriteText m_controllerButtonRT;
        private WELRITECSpriteText m_controllerButtonRB;
        private WELRITECSpriteText m_controllerButtonStart;
        private WELRITECSpriteText m_controllerButtonRightStick;
        private WELRITECSpriteText m_controllerButtonY;
        private WELRITECSpriteText m_controllerButtonX;
        private WELRITECSpriteText m_controllerButtonA;
        private WELRITECSpriteText m_controllerButtonB;
        /// <summary>
        /// Direction labels used only by stick layouts; the button branch of ResetControls sets
        /// them to empty strings and only the stick cases fill them.
        /// </summary>
        private WELRITECSpriteText m_controllerLeftStickUp;
        private WELRITECSpriteText m_controllerLeftStickLeft;
        private WELRITECSpriteText m_controllerRightStickRight;
        private WELRITECSpriteText m_controllerRightStickDown;
        /// <summary>
        /// Title of the layout on show; button layouts with an even index get the localized LEFTY
        /// word appended to it.
        /// </summary>
        private WELRITECSpriteText m_controllerTitleText;

        /// <summary>
        /// Switched between the BUTTON_LAYOUT and STICK_LAYOUT tags by whichever branch of
        /// ResetControls runs.
        /// </summary>
        private LocalizedSpriteText m_buttonOrStickLayoutLabel;

        // Directional quad textures
        private Texture2D controlButtons;
        /// <summary>
        /// These texture fields hold what ResetControls last loaded with Resources.Load; ClearUI
        /// nulls all of them so they no longer reference the textures when
        /// Resources.UnloadUnusedAssets runs.
        /// </summary>
        private Texture2D controllerBtnConfig1;
        private Texture2D controllerBtnConfig2;
        private Texture2D controllerBtnConfig3;
        private Texture2D controllerBtnConfig4;
        private Texture2D dPadUp;
        private Texture2D dPadLeft;
        private Texture2D dPadDown;

        // Manage style or config model on page in OnEnable based
        // on the active style in sensitivity / configuration settings page
        private int m_xboxConfig = 1;
        /// <summary>
        /// Last button layout browsed on this panel; FlipControls shows it again when switching
        /// back from the stick view, and ControlsChanged and each re-enable overwrite it with the
        /// settings value.
        /// </summary>
        private int m_appButtonConfig;
        /// <summary>
        /// Button layout from the player's settings as built by ControlsChanged; until that is
        /// called it stays 1, the non-LEFTY default layout.
        /// </summary>
        private int m_xboxButtonConfig = 1;
        /// <summary>
        /// Stick layout from the player's settings, already offset into 12 to 15, with 12 as the
        /// starting value. ResetControls also reads it, even while a button layout is shown, to
        /// decide whether the stick-click labels are swapped for southpaw.
        /// </summary>
        private int m_xboxStickConfig = STICK_CONFIG_OFFSET;
        /// <summary>
        /// Last stick layout browsed on this panel, shown again by FlipControls when entering the
        /// stick view.
        /// </summary>
        private int m_appStickConfig = STICK_CONFIG_OFFSET;

        /// <summary>
        /// True while a button layout is shown, false for a stick layout; it decides which range
        /// the style buttons cycle through and which remembered index FlipControls restores.
        /// </summary>
        private bool m_displayButtonControllerLayout = true;

        /// <summary>
        /// Lets OnEnable skip its redraw on the first activation only; it is cleared there and
        /// never set back.
        /// </summary>
        private bool m_firstOnEnable = true;

        /// <summary>
        /// Set in Awake, so Instance points at the most recently awakened component and is null
        /// before any Awake has run.
        /// </summary>
        private static TelneTroHelpControls sTelneTroHelpControls = null;
        public static TelneTroHelpControls Instance { get { return sTelneTroHelpControls; } }

        /// <summary>
        /// Private so other code cannot create the component with new; instances come from Unity
        /// attaching it to a GameObject.
        /// </summary>
        private TelneTroHelpControls() { }

        /// <summary>
        /// Fills the singleton in Awake, so code calling ControlsChanged through Instance can reach
        /// the component before Start has run.
        /// </summary>
        private void Awake()
        {
            sTelneTroHelpControls = this;
        }

        // Use this for initialization
        void Start()
        {
            // root object
            m_panelTransformGroup = GameObject.Find("UIMainSubscreenPanelManager/ControlsPanel/TransformGroup");

            // buttons on panel
            m_panelTransformGroup.transform.Find("ButtonNextControl").GetComponent<UIBtnChangePanel>().SetValueChangedDelegate(DisplayNextController);
            // The previous-controller button uses the same flip as the next one, because with only
            // two views both directions land on the other view; the style buttons cycle within the
            // current view.
            m_panelTransformGroup.transform.Find("ButtonPreviousControl").GetComponent<UIBtnChangePanel>().SetValueChangedDelegate(DisplayPreviousController);
            m_panelTransformGroup.transform.Find("ButtonNextStyle").GetComponent<UIBtnChangePanel>().SetValueChangedDelegate(DisplayNextStyle);
            m_panelTransformGroup.transform.Find("ButtonPreviousStyle").GetComponent<UIBtnChangePanel>().SetValueChangedDelegate(DisplayPreviousStyle);

            // label
            m_buttonOrStickLayoutLabel = m_panelTransformGroup.transform.Find("ButtonOrStickLayoutLabel").GetComponent<LocalizedSpriteText>();

            // Font SpriteText's
            m_controllerButtonLT = m_panelTransformGroup.transform.Find("xbLT").GetComponent<WELRITECSpriteText>();
            // Each label is found by child name under the panel root; Transform.Find returns null
            // for a missing name, so a renamed child makes the chained GetComponent call throw
            // here.
            m_controllerButtonLB = m_panelTransformGroup.transform.Find("xbLB").GetComponent<WELRITECSpriteText>();
            m_controllerButtonLeftStick = m_panelTransformGroup.transform.Find("xbLeftStick").GetComponent<WELRITECSpriteText>();
            m_controllerButtonDPad = m_panelTransformGroup.transform.Find("xbDPad").GetComponent<WELRITECSpriteText>();
            m_controllerButtonDPadUp = m_panelTransformGroup.transform.Find("xbDPadUp").GetComponent<WELRITECSpriteText>();
            m_controllerButtonDPadLeft = m_panelTransformGroup.transform.Find("xbDPadLeft").GetComponent<WELRITECSpriteText>();
            m_controllerButtonDPadDown = m_panelTransformGroup.transform.Find("xbDPadDown").GetComponent<WELRITECSpriteText>();
            m_controllerButtonBack = m_panelTransformGroup.transform.Find("xbBack").GetComponent<WELRITECSpriteText>();
            m_controllerButtonRT = m_panelTransformGroup.transform.Find("xbRT").GetComponent<WELRITECSpriteText>();
            m_controllerButtonRB = m_panelTransformGroup.transform.Find("xbRB").GetComponent<WELRITECSpriteText>();
            m_controllerButtonStart = m_panelTransformGroup.transform.Find("xbStart").GetComponent<WELRITECSpriteText>();
            m_controllerButtonRightStick = m_panelTransformGroup.transform.Find("xbRightStick").GetComponent<WELRITECSpriteText>();
            m_controllerButtonY = m_panelTransformGroup.transform.Find("xbY").GetComponent<WELRITECSpriteText>();
            m_controllerButtonX = m_panelTransformGroup.transform.Find("xbX").GetComponent<WELRITECSpriteText>();
            m_controllerButtonA = m_panelTransformGroup.transform.Find("xbA").GetComponent<WELRITECSpriteText>();
            m_controllerButtonB = m_panelTransformGroup.transform.Find("xbB").GetComponent<WELRITECSpriteText>();
            m_controllerLeftStickUp = m_panelTransformGroup.transform.Find("xbLeftStickUp").GetComponent<WELRITECSpriteText>();
            m_controllerLeftStickLeft = m_panelTransformGroup.transform.Find("xbLeftStickLeft").GetComponent<WELRITECSpriteText>();
            m_controllerRightStickRight = m_panelTransformGroup.transform.Find("xbRightStickRight").GetComponent<WELRITECSpriteText>();
            m_controllerRightStickDown = m_panelTransformGroup.transform.Find("xbRightStickDown").GetComponent<WELRITECSpriteText>();
            m_controllerTitleText = m_panelTransformGroup.transform.Find("ControllerTitle").GetComponent<WELRITECSpriteText>();

            // first draw, now that the panel lookups are set
            m_xboxConfig = m_xboxButtonConfig;
            // Same reset that later activations do in OnEnable: show the settings button layout,
            // remember it and the settings stick layout as the browsed values, and begin in the
            // button view.
            m_appButtonConfig = m_xboxButtonConfig;
            m_appStickConfig = m_xboxStickConfig;
            m_displayButtonControllerLayout = true;

            // First redraw of the panel; ClearUI inside ResetControls finds the clone fields still
            // null at this point.
            ResetControls();
        }

        /// <summary>
        /// On every activation after the first, the panel is reset to the player's settings, so
        /// browsing done while it was last open is dropped and the button view is shown again.
        /// </summary>
        private void OnEnable()
        {
            // OnEnable runs before Start on the first activation, so the panel lookups are still
            // null and ResetControls cannot run yet. Start draws the panel once they are set.
            if (m_firstOnEnable)
            {
                m_firstOnEnable = false;
            }
            else
            {
                // read in first so we get correct matches in user selecting asset from the config settings page
                m_xboxConfig = m_xboxButtonConfig;
                m_appButtonConfig = m_xboxButtonConfig;
                m_appStickConfig = m_xboxStickConfig;

                // Forcing the button view keeps m_xboxConfig, which was just set from the button
                // settings, in the range the button branch of ResetControls expects.
                m_displayButtonControllerLayout = true;

                ResetControls();
            }

            // Registered on every enable, including the first, and removed in OnDisable, so
            // language changes only trigger redraws while the panel is active.
            LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
        }

        private void OnDisable()
        {
            // Destroys the controller clones and drops texture references while the panel is
            // hidden; the next OnEnable builds them again.
            ClearUI();

            LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
        }

        /// <summary>
        /// Rebuilds the whole panel, because every label, the LEFTY suffix and the PILOT and TITAN
        /// markers are fetched from LocalizationManager at draw time and would otherwise keep the
        /// old language.
        /// </summary>
        private void LocalizationLanguageChanged(Language lang)
        {
            ResetControls();
        }

        private void DisplayNextController(IUIObject obj)
        {
            FlipControls();
        }

        private void DisplayPreviousController(IUIObject obj)
        {
            FlipControls();
        }

        /// <summary>
        /// Steps to the next style within the current view and stores it as the browsed value for
        /// that view, so flipping to the other view and back returns to it.
        /// </summary>
        private void DisplayNextStyle(IUIObject obj)
        {
            if (m_displayButtonControllerLayout)
            {
                // Wraps the last button layout back to the first: (11 + 1) % 12 = 0.
                m_xboxConfig = (m_xboxConfig + 1) % STICK_CONFIG_OFFSET;

                m_appButtonConfig = m_xboxConfig; // store for use later
            }
            else
            {
                // Keeps the index within 12 to 15: 15 gives (15 + 1) % 4 + 12 = 12, and 12 gives
                // 13 % 4 + 12 = 13.
                m_xboxConfig = (m_xboxConfig + 1) % 4 + STICK_CONFIG_OFFSET;

                m_appStickConfig = m_xboxConfig;
            }

            ResetControls();
        }

        /// <summary>
        /// Mirror of DisplayNextStyle. Adding the modulus minus one instead of subtracting one
        /// keeps the left operand of % non-negative, since C# % returns a negative result for a
        /// negative left operand; e.g. 0 gives (0 + 11) % 12 = 11.
        /// </summary>
        private void DisplayPreviousStyle(IUIObject obj)
        {
            // configStyle can be considered from 0 index + 12 because controller config enum in sensitivity could be
            // zero based, but we may want to other code in title fall that needs a value  different from zero

            if (m_displayButtonControllerLayout)
            {
                 // (-1 + 12) % 12
                m_xboxConfig = (m_xboxConfig + (STICK_CONFIG_OFFSET - 1)) % STICK_CONFIG_OFFSET;

                m_appButtonConfig = m_xboxConfig; // store for use later
            }
            else
            {
                // Adding 11 also steps back one in the stick range because 11 % 4 = 3: 12 gives 23
                // % 4 + 12 = 15, and 15 gives 26 % 4 + 12 = 14.
                m_xboxConfig = (m_xboxConfig + (STICK_CONFIG_OFFSET - 1)) % 4 + STICK_CONFIG_OFFSET;

                m_appStickConfig = m_xboxConfig;
            }

            ResetControls();
        }

        /// <summary>
        /// Switches to the other view and shows the index last browsed in it. The index of the view
        /// being left needs no saving here, because the style handlers and ControlsChanged already
        /// store every change into m_appButtonConfig or m_appStickConfig.
        /// </summary>
        private void FlipControls()
        {
            if (m_displayButtonControllerLayout)
            {
                // Entering the stick view, so the remembered stick index (12 to 15) sends
                // ResetControls into its stick branch.
                m_xboxConfig = m_appStickConfig;

                m_displayButtonControllerLayout = false;

                ResetControls();
            }
            else
            {
                // Entering the button view with the remembered button index (0 to 11).
                m_xboxConfig = m_appButtonConfig;

                m_displayButtonControllerLayout = true;

                ResetControls();
            }
        }

        /// <summary>
        /// Folds the player's control settings into layout indices and redraws if the panel is
        /// active. controls must have at least three entries: controls[0] chooses the button layout
        /// pair, controls[1] the LEFTY or normal variant, and controls[2] the stick layout. The
        /// values are used as given, with no range check.
        /// </summary>
        public void ControlsChanged(int[] controls)
        {
            // Each pair has two indices: controls[1] equal to 1 gives the even, LEFTY variant and
            // any other value the odd one, e.g. controls[0] = 1 with controls[1] = 0 gives 1 * 2 +
            // 1 = 3, the bumper jumper layout.
            m_xboxButtonConfig = controls[0] * 2 + (controls[1] == 1 ? 0 : 1);
            // Shifts the stick choice into the stick range, e.g. controls[2] = 1 gives 13, which
            // ResetControls also treats as southpaw for the button-layout stick labels.
            m_xboxStickConfig = controls[2] + STICK_CONFIG_OFFSET;
            // The view on show is kept; only its index follows the new settings.
            m_xboxConfig = m_displayButtonControllerLayout ? m_xboxButtonConfig : m_xboxStickConfig;
            // Overwrites the browsed values too, so a later flip shows the new settings rather
            // than an older browsed layout.
            m_appStickConfig = m_xboxStickConfig;
            m_appButtonConfig = m_xboxButtonConfig;

            // While the panel is inactive only the fields change and no clones are made; the next
            // OnEnable draws from these fields.
            if (base.gameObject.activeInHierarchy)
            {
                ResetControls();
            }
        }

        /// <summary>
        /// Rebuilds the whole picture for m_xboxConfig: removes the previous clones, creates fresh
        /// ones, loads the textures and writes every label of the chosen layout. It needs Start to
        /// have run, because it uses m_panelTransformGroup and the label fields, and it is the only
        /// place the clones are created.
        /// </summary>
        private void ResetControls()
        {
            // Clean up
            ClearUI();

            // Instantiate controller quad
            controllerQuadInstance = Instantiate(controllerQuad) as GameObject;
            dPadButtonContainerInstance = Instantiate(dPadButtonContainer) as GameObject;
            // Assigning transform.parent keeps the clone's world position, so localPosition is
            // reset afterwards to put it on the placement transform; only the quad also has its
            // local scale reset.
            controllerQuadInstance.transform.parent = m_panelTransformGroup.transform.Find("ControllerQuadTransform").transform;
            controllerQuadInstance.transform.localPosition = Vector3.zero;
            controllerQuadInstance.transform.localScale = Vector3.one;
            dPadButtonContainerInstance.transform.parent = m_panelTransformGroup.transform.Find("DPadButtonsContainerTransform").transform;
            dPadButtonContainerInstance.transform.localPosition = Vector3.zero;

            // set proper texture
            if (m_xboxConfig < STICK_CONFIG_OFFSET)
            {
                 // button config

                // controller and dPad button textures
                controlButtons = Resources.Load("Textures/ControllerLayouts/controller_btn_config") as Texture2D;
                // One controller picture serves all twelve button layouts; only the label texts
                // differ between them.
                controllerQuadInstance.renderer.material.mainTexture = controlButtons;
                // D-pad arrow textures, put on the clone's Up, Left and Down children below.
                dPadUp = Resources.Load("Textures/ControllerLayouts/dpad_up") as Texture2D;
                dPadLeft = Resources.Load("Textures/ControllerLayouts/dpad_left") as Texture2D;
                dPadDown = Resources.Load("Textures/ControllerLayouts/dpad_down") as Texture2D;

                // dPad buttons container textures
                Shader tShader = Shader.Find("Minimal Alpha");
                // Each D-pad child gets a newly made material on the Minimal Alpha shader with
                // _Color set to opaque white, and then its arrow texture.
                Color tColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                // FindChild looks up a direct child by name, so the D-pad prefab must keep
                // children named Up, Left and Down or the chained renderer access throws.
                dPadButtonContainerInstance.transform.FindChild("Up").renderer.material = new Material(tShader);
                dPadButtonContainerInstance.transform.FindChild("Up").renderer.material.SetColor("_Color", tColor);
                dPadButtonContainerInstance.transform.FindChild("Up").renderer.material.mainTexture = dPadUp;
                dPadButtonContainerInstance.transform.FindChild("Left").renderer.material = new Material(tShader);
                dPadButtonContainerInstance.transform.FindChild("Left").renderer.material.SetColor("_Color", tColor);
                dPadButtonContainerInstance.transform.FindChild("Left").renderer.material.mainTexture = dPadLeft;
                dPadButtonContainerInstance.transform.FindChild("Down").renderer.material = new Material(tShader);
                dPadButtonContainerInstance.transform.FindChild("Down").renderer.material.SetColor("_Color", tColor);
                dPadButtonContainerInstance.transform.FindChild("Down").renderer.material.mainTexture = dPadDown;

                // controller labels
                m_controllerButtonDPadDown.Text = GetColoredStringByTag("Controls_Telnetro/AI Mode[P]/Titan Core[T]"); // common for all button configs
                // These labels read the same for every button layout, so they are set once before
                // the per-layout cases.
                m_controllerButtonDPad.Text = GetColoredStringByTag("Controls_D-Pad"); // common for all button configs
                m_controllerButtonDPadUp.Text = GetColoredStringByTag("Controls_Eject Sequence Initiation[T]"); // common for all button configs
                m_controllerButtonDPadLeft.Text = GetColoredStringByTag("Controls_Equip Anti-Titan Weapon[P]"); // common for all button configs
                m_controllerButtonBack.Text = GetColoredStringByTag("Controls_Scoreboard"); // common for all button configs
                m_controllerButtonStart.Text = GetColoredStringByTag("Controls_Loadouts/Settings"); // common for all button configs
                // The layout label is a localized component that takes the tag itself, unlike the
                // sprite texts, which receive finished strings.
                m_buttonOrStickLayoutLabel.SetLocalizedTextAndTag("BUTTON_LAYOUT");

                // stick labels not found in button layout
                m_controllerLeftStickUp.Text = string.Empty;
                // Stick-direction labels are emptied so text left by a stick layout does not stay
                // on screen.
                m_controllerLeftStickLeft.Text = string.Empty;
                m_controllerRightStickRight.Text = string.Empty;
                m_controllerRightStickDown.Text = string.Empty;

                // Suffix for the LEFTY titles: a space and the localized LEFTY word in capitals,
                // uppercased here because it is appended after GetColoredStringByTag has already
                // uppercased the title.
                string leftySuffix = " " + LocalizationManager.Instance.GetStringByTag("LEFTY").ToUpper();

                // Uses the stick layout from settings, not one being browsed: 13 and 15, whose
                // stick-view titles are SOUTHPAW and LEGACY_SOUTHPAW, switch the stick-click
                // labels between their normal and swapped texts.
                bool isSouthpaw = ((m_xboxStickConfig == (STICK_CONFIG_OFFSET + 1)) || (m_xboxStickConfig == (STICK_CONFIG_OFFSET + 3)));

                // Twelve separate if blocks, one per index; only one can match because each tests
                // a different value, and an index below 0 matches none, leaving the per-layout
                // labels with their previous text. Each even index lists the trigger and bumper
                // labels of the odd index after it with left and right traded.
                if (m_xboxConfig == 0)
                {
                    // default LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Tactical Ability");

                    // Every case below follows this pattern: the settings stick layout picks
                    // between the normal and the southpaw texts for the two stick-click labels.
                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    // Only the even, LEFTY layouts add the suffix; their odd partners use the same
                    // title tag without it.
                    m_controllerTitleText.Text = GetColoredStringByTag("Controls_Default") + leftySuffix;
                }
                if (m_xboxConfig == 1)
                {
                    // default
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Tactical Ability");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("Controls_Default");
                }
                if (m_xboxConfig == 2)
                {
                    // bumperjumper LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    // Title tags without the Controls_ prefix, such as BUMPER_JUMPER here, are
                    // used the same way as the prefixed ones.
                    m_controllerTitleText.Text = GetColoredStringByTag("BUMPER_JUMPER").ToUpper() + leftySuffix;
                }
                if (m_xboxConfig == 3)
                {
                    // bumperjumper
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("BUMPER_JUMPER").ToUpper();
                }
                if (m_xboxConfig == 4)
                {
                    // bumperjumper alt LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Jump[P]/Tactical Ability[T]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use/Reload/Disembark Titan");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("BUMPER_JUMPER_ALT").ToUpper() + leftySuffix;
                }
                if (m_xboxConfig == 5)
                {
                    // bumperjumper alt
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Jump[P]/Tactical Ability[T]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Melee");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("BUMPER_JUMPER_ALT").ToUpper();
                }
                if (m_xboxConfig == 6)
                {
                    // evolved LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Jump[P]/Tactical Ability[T]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Crouch");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Crouch");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Jump[P]/Dash[T]");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Melee");
                    m_controllerTitleText.Text = GetColoredStringByTag("Controls_Evolved") + leftySuffix;
                }
                if (m_xboxConfig == 7)
                {
                    // evolved
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Jump[P]/Tactical Ability[T]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Crouch");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Jump[P]/Dash[T]");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Melee");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Tactical Ability[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Melee");
                    m_controllerTitleText.Text = GetColoredStringByTag("Controls_Evolved");
                }
                if (m_xboxConfig == 8)
                {
                    // button kicker LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Tactical Ability");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Crouch");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Crouch");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Melee");
                    m_controllerTitleText.Text = GetColoredStringByTag("BUTTON_KICKER").ToUpper() + leftySuffix;
                }
                if (m_xboxConfig == 9)
                {
                    // button kicker
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Aim/Modifier");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Tactical Ability");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Crouch");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Crouch");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use/Reload/Disembark Titan");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Melee");
                    m_controllerTitleText.Text = GetColoredStringByTag("BUTTON_KICKER").ToUpper();
                }
                if (m_xboxConfig == 10)
                {
                    // circle config LEFTY
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Melee");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Tactical Ability");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Aim/Modifier");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Aim/Modifier");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("CIRCLE").ToUpper() + leftySuffix;
                }
                if (m_xboxConfig == 11)
                {
                    // circle config
                    m_controllerButtonLT.Text = GetColoredStringByTag("Controls_Ordnance/Grenade[P]");
                    m_controllerButtonLB.Text = GetColoredStringByTag("Controls_Tactical Ability");
                    m_controllerButtonRT.Text = GetColoredStringByTag("Controls_Fire");
                    m_controllerButtonRB.Text = GetColoredStringByTag("Controls_Melee");

                    if (!isSouthpaw)
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Move/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Look/Aim/Modifier");
                    }
                    else
                    {
                        m_controllerButtonLeftStick.Text = GetColoredStringByTag("Controls_Look/Sprint");
                        m_controllerButtonRightStick.Text = GetColoredStringByTag("Controls_Move/Aim/Modifier");
                    }

                    m_controllerButtonY.Text = GetColoredStringByTag("Controls_Switch Weapons[P]/Pickup Weapon");
                    m_controllerButtonX.Text = GetColoredStringByTag("Controls_Use[P]/Reload/Disembark Titan[T]");
                    m_controllerButtonA.Text = GetColoredStringByTag("Controls_Jump[P]/Dash[T]");
                    m_controllerButtonB.Text = GetColoredStringByTag("Controls_Crouch");
                    m_controllerTitleText.Text = GetColoredStringByTag("CIRCLE").ToUpper();
                }
            }
            else
            {
                // stick config

                m_controllerButtonLT.Text = string.Empty;
                // A stick layout blanks every button label, so only the four stick-direction
                // labels and the title carry text.
                m_controllerButtonLB.Text = string.Empty;
                m_controllerButtonLeftStick.Text = string.Empty;
                m_controllerButtonDPad.Text = string.Empty;
                m_controllerButtonDPadUp.Text = string.Empty;
                m_controllerButtonDPadLeft.Text = string.Empty;
                m_controllerButtonDPadDown.Text = string.Empty;
                m_controllerButtonBack.Text = string.Empty;
                m_controllerButtonRT.Text = string.Empty;
                m_controllerButtonRB.Text = string.Empty;
                m_controllerButtonStart.Text = string.Empty;
                m_controllerButtonRightStick.Text = string.Empty;
                m_controllerButtonY.Text = string.Empty;
                m_controllerButtonX.Text = string.Empty;
                m_controllerButtonA.Text = string.Empty;
                m_controllerButtonB.Text = string.Empty;
                m_controllerLeftStickUp.Text = string.Empty;
                m_controllerLeftStickLeft.Text = string.Empty;
                m_controllerRightStickRight.Text = string.Empty;
                m_controllerRightStickDown.Text = string.Empty;
                // ResetControls always creates the D-pad clone, so for stick layouts it is
                // deactivated rather than skipped; the next redraw makes a new clone.
                dPadButtonContainerInstance.SetActive(false);
                // Only the layout label is set before the cases; the title and the four direction
                // labels come from the matching case.
                m_buttonOrStickLayoutLabel.SetLocalizedTextAndTag("STICK_LAYOUT");

                // Textures are loaded only for indices 12 to 15; an index above 15 matches no
                // case, leaving the labels blank and the quad with the texture its clone came
                // with.
                if (m_xboxConfig == STICK_CONFIG_OFFSET)
                {
                    controllerBtnConfig1 = Resources.Load("Textures/ControllerLayouts/controller_btn_config_1") as Texture2D;
                    controllerQuadInstance.renderer.material.mainTexture = controllerBtnConfig1;

                    m_controllerLeftStickUp.Text = GetColoredStringByTag("Controls_Move Forward/Backward");
                    m_controllerLeftStickLeft.Text = GetColoredStringByTag("Controls_Move Left/Right");
                    m_controllerRightStickRight.Text = GetColoredStringByTag("Controls_Turn Left/Right");
                    m_controllerRightStickDown.Text = GetColoredStringByTag("Controls_Look Up/Down");
                    m_controllerTitleText.Text = GetColoredStringByTag("Controls_Default");
                }
                if (m_xboxConfig == STICK_CONFIG_OFFSET + 1)
                {
                    controllerBtnConfig2 = Resources.Load("Textures/ControllerLayouts/controller_btn_config_2") as Texture2D;
                    controllerQuadInstance.renderer.material.mainTexture = controllerBtnConfig2;

                    m_controllerLeftStickUp.Text = GetColoredStringByTag("Controls_Look Up/Down");
                    m_controllerLeftStickLeft.Text = GetColoredStringByTag("Controls_Turn Left/Right");
                    m_controllerRightStickRight.Text = GetColoredStringByTag("Controls_Move Left/Right");
                    m_controllerRightStickDown.Text = GetColoredStringByTag("Controls_Move Forward/Backward");
                    m_controllerTitleText.Text = GetColoredStringByTag("SOUTHPAW").ToUpper();
                }
                if (m_xboxConfig == STICK_CONFIG_OFFSET + 2)
                {
                    // Index 14 loads the _4 texture into controllerBtnConfig4 and index 15 the _3
                    // texture, so the texture file numbers do not follow index order.
                    controllerBtnConfig4 = Resources.Load("Textures/ControllerLayouts/controller_btn_config_4") as Texture2D;
                    controllerQuadInstance.renderer.material.mainTexture = controllerBtnConfig4;

                    m_controllerLeftStickUp.Text = GetColoredStringByTag("Controls_Move Forward/Backward");
                    m_controllerLeftStickLeft.Text = GetColoredStringByTag("Controls_Turn Left/Right");
                    m_controllerRightStickRight.Text = GetColoredStringByTag("Controls_Move Left/Right");
                    m_controllerRightStickDown.Text = GetColoredStringByTag("Controls_Look Up/Down");
                    m_controllerTitleText.Text = GetColoredStringByTag("LEGACY").ToUpper();
                }
                if (m_xboxConfig == STICK_CONFIG_OFFSET + 3)
                {
                    controllerBtnConfig3 = Resources.Load("Textures/ControllerLayouts/controller_btn_config_3") as Texture2D;
                    controllerQuadInstance.renderer.material.mainTexture = controllerBtnConfig3;

                    m_controllerLeftStickUp.Text = GetColoredStringByTag("Controls_Look Up/Down");
                    m_controllerLeftStickLeft.Text = GetColoredStringByTag("Controls_Move Left/Right");
                    m_controllerRightStickRight.Text = GetColoredStringByTag("Controls_Turn Left/Right");
                    m_controllerRightStickDown.Text = GetColoredStringByTag("Controls_Move Forward/Backward");
                    m_controllerTitleText.Text = GetColoredStringByTag("LEGACY_SOUTHPAW").ToUpper();
                }
            }
        }

        /// <summary>
        /// Localizes a tag, replaces the [P] and [T] markers with bracketed PILOT and TITAN words
        /// wrapped in hex color markup, then uppercases the whole string. The markers are searched
        /// for in the localized text, not in the tag, so they are only replaced if the localized
        /// string keeps them. Example: a localized Jump[P] with PILOT as Pilot becomes JUMP
        /// [#5EE5CE][PILOT][#FFFFFF]; the inserted codes are uppercased as well.
        /// </summary>
        public string GetColoredStringByTag(string tag)
        {
            string displayString = LocalizationManager.Instance.GetStringByTag(tag);
            // Each call repeats three localization lookups, one for the tag and one each for PILOT
            // and TITAN, even when the text has no markers.
            string contextString = " [#5ee5ce][" + LocalizationManager.Instance.GetStringByTag("PILOT") + "][#FFFFFF]";
            string contextStringTitan = " [#ff6969][" + LocalizationManager.Instance.GetStringByTag("TITAN") + "][#FFFFFF]";
            // String.Replace changes every occurrence, so a label with several [P] markers gets
            // the pilot markup at each of them.
            displayString = displayString.Replace("[P]", contextString);
            displayString = displayString.Replace("[T]", contextStringTitan);

            // Uppercasing here is why callers receive capitalized text whether or not they call
            // ToUpper again.
            return displayString.ToUpper();
        }

        /// <summary>
        /// Releases what ResetControls made: the texture fields are nulled, both clones destroyed
        /// and unused assets unloaded. It runs at the start of every redraw and on disable; before
        /// the first redraw the clone fields are still null.
        /// </summary>
        private void ClearUI()
        {
            // nullify
            controlButtons = null;
            // The texture fields are nulled before unloading so they are not counted as references
            // to the loaded textures.
            controllerBtnConfig1 = null;
            controllerBtnConfig2 = null;
            controllerBtnConfig3 = null;
            controllerBtnConfig4 = null;
            dPadUp = null;
            dPadLeft = null;
            dPadDown = null;

            // Object.Destroy takes effect after the current update loop, so the old clones still
            // exist briefly alongside the new ones ResetControls creates right after this call.
            Destroy(dPadButtonContainerInstance);
            Destroy(controllerQuadInstance);

            // Resources.UnloadUnusedAssets frees loaded assets nothing references any more; it
            // runs on each redraw, so every style change, view flip or language change triggers
            // it.
            Resources.UnloadUnusedAssets();
        }
    }
}
