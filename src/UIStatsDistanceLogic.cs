/*
 * Fills a stats panel with distance figures read from persistent storage: six text totals, a
 * two-slice pie of pilot versus titan distance, and a three-slice pie of distance per titan
 * chassis. Start instantiates the chart, legend and total prefabs under named children and caches
 * their text and circle components. UpdateStatData runs on the panel's value-changed delegate and
 * on language changes. It rewrites the texts and sets a target angle for each slice. Update then
 * eases each slice toward its target every frame, and the dismiss transition resets the angles to
 * zero so the next showing animates from empty. On phone builds the two pie groups are shown one
 * at a time, paged by previous and next buttons.
 */
using System.Collections.Generic;
using BrimeVo;
using TelneTro;
using UIENUMS;
using UnityEngine;

/**
 * UIStatsDistanceLogic script to add to class DistanceInfo
 * 
 * This script assumes that there is a child to this gameobject called "ClassPieChartGroup"
 * This "ClassPieChartGroup" gameobject will have another child called "ClassPieChart"
 * 	which will have circle graphs for the pie chart, denoted by "PieChart#"
 * This "ClassPieChartGroup" gameobject will have another child called "ClassPieLegend"
 * 	which will have 2 text sprites for the labels, denoted by "Legend#Text" -- it will also have the blip denoted by "Quad######"
 * 
 * Next up there will be another gameobject called "ChassisPieChartGroup"
 * This "ChassisPieChartGroup" gameobject will have another child called "ChassisPieChart"
 * 	which will have circle graphs for the pie chart, denoted by "PieChart#"
 * This "ChassisPieChartGroup" gameobject will have another child called "ChassisPieLegend"
 * 	which will have 3 text sprites for the labels, denoted by "Legend#Text" -- it will also have the blip denoted by "Quad######"
 * 
 * Finally there is another gameobject called "MidPanelGroup"
 * This goes over all the distance stats
 *
 * The game object which this is attached to will also be controlling the logic for the panel transition
 */

public class UIStatsDistanceLogic : MonoBehaviour
{
	public GameObject m_classPieChartPrefab;
	public GameObject m_chassisPieChartPrefab;
	public GameObject m_classLegendPrefab;
	public GameObject m_chassisLegendPrefab;
	public GameObject m_distanceTotalPrefab;
	public GameObject m_distanceInAirPrefab;
	public GameObject m_distanceRunningPrefab;
	public GameObject m_distanceZiplinesPrefab;
	public GameObject m_distanceEnemyTitanPrefab;
	public GameObject m_distanceFriendlyTitanPrefab;

	/// <summary>
	/// This is the index into the two-entry group array that ShowGroup uses on phone builds: 0 is
	/// the class pie group and 1 is the chassis pie group.
	/// </summary>
	private int m_CurrentGroup;
	private const float EFFICIENCY_MEASURE = 0.016666668f;
	/// <summary>
	/// This is the full-circle angle in degrees. ComputeCircleGraphTarget scales a slice's share of
	/// the total by it.
	/// </summary>
	private const float CIRCLE_GRAPH_MULTIPLIER = 360.0f;
	private BuildCircleMesh m_Class1DistanceCircle;
	private BuildCircleMesh m_Class2DistanceCircle;
	private WELRITECSpriteText m_Class1DistanceText;
	private WELRITECSpriteText m_Class2DistanceText;
	/// <summary>
	/// This is the target endAngle in degrees, quantized to steps of 360/elements, that
	/// animatePieChart eases the matching circle toward. It stays 0 until UpdateStatData first
	/// runs.
	/// </summary>
	private float m_Class1DistanceCircleTarget;
	private float m_Class2DistanceCircleTarget;
	private BuildCircleMesh m_Titan1DistanceCircle;
	private BuildCircleMesh m_Titan2DistanceCircle;
	private BuildCircleMesh m_Titan3DistanceCircle;
	private WELRITECSpriteText m_Titan1DistanceText;
	private WELRITECSpriteText m_Titan2DistanceText;
	private WELRITECSpriteText m_Titan3DistanceText;
	private float m_Titan1DistanceCircleTarget;
	private float m_Titan2DistanceCircleTarget;
	private float m_Titan3DistanceCircleTarget;
	private WELRITECSpriteText m_TotalDistanceText;
	private WELRITECSpriteText m_InAirDistanceText;
	private WELRITECSpriteText m_WallRunningDistanceText;
	private WELRITECSpriteText m_ZipliningDistanceText;
	private WELRITECSpriteText m_EnemyTitanDistanceText;
	private WELRITECSpriteText m_FriendlyTitanDistanceText;
	
	/// <summary>
	/// This is assigned in Awake. Instance is null before this component wakes and holds the most
	/// recently woken one.
	/// </summary>
	private static UIStatsDistanceLogic sUIStatsDistanceLogic = null;

	public static UIStatsDistanceLogic Instance {
		get {
			return sUIStatsDistanceLogic;
		}
	}
	
	// Use this for Awake
	void Awake() {
		sUIStatsDistanceLogic = this;
	}

	void OnEnable()
	{
		// Registration is paired with OnDisable so that only an enabled panel refreshes its texts
		// when the language changes.
		LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback (LocalizationLanguageChanged);
	}
	
	void OnDisable()
	{
		LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback (LocalizationLanguageChanged);
	}
	
	private void LocalizationLanguageChanged(Language lang)
	{
		// Every text is rebuilt because the unit string, the class and chassis names, and the
		// legend template all come from the localization manager.
		UpdateStatData ();
	}

	//Finds a child of this type of distance panel, throwing an error if not found
	private Transform Find(string child) {
		// Only direct children of this transform are searched. When the child is absent, the
		// method logs the name and still returns null, so the caller's next member access fails.
		Transform trans = transform.FindChild(child);
		if(trans == null) {
			Debug.LogError("ERROR: Missing " + child + " in " + transform.name);
		}
		return trans;
	}
	
	// Use this for initialization
	void Start ()
	{
		GameObject classPieChartGroup = Find("ClassPieChartGroup").gameObject;
		// Each prefab copy is reparented under its named slot and given a zero local position so
		// it sits at the slot's origin. The component lookups below depend on the prefab's child
		// names.
		GameObject classPieChartGo = Instantiate (m_classPieChartPrefab) as GameObject;
		GameObject classLegendGo = Instantiate (m_classLegendPrefab) as GameObject;
		
		classPieChartGo.transform.parent = classPieChartGroup.transform.FindChild ("ClassPieChart");
		classLegendGo.transform.parent = classPieChartGroup.transform.FindChild ("ClassPieLegend");
		classPieChartGo.transform.localPosition = Vector3.zero;
		classLegendGo.transform.localPosition = Vector3.zero;
		
		m_Class1DistanceCircle = classPieChartGo.transform.FindChild ("PieChart1").GetComponent<BuildCircleMesh> ();
		m_Class1DistanceText = classLegendGo.transform.FindChild("Legend1Text").GetComponent<WELRITECSpriteText>();
		
		m_Class2DistanceCircle = classPieChartGo.transform.FindChild ("PieChart2").GetComponent<BuildCircleMesh> ();
		m_Class2DistanceText = classLegendGo.transform.FindChild("Legend2Text").GetComponent<WELRITECSpriteText>();

		
		GameObject chassisPieChartGroup = Find("ChassisPieChartGroup").gameObject;
		GameObject chassisPieChartGo = Instantiate (m_chassisPieChartPrefab) as GameObject;
		GameObject chassisLegendGo = Instantiate (m_chassisLegendPrefab) as GameObject;
		
		chassisPieChartGo.transform.parent = chassisPieChartGroup.transform.FindChild ("ChassisPieChart");
		chassisLegendGo.transform.parent = chassisPieChartGroup.transform.FindChild ("ChassisPieLegend");
		chassisPieChartGo.transform.localPosition = Vector3.zero;
		chassisLegendGo.transform.localPosition = Vector3.zero;
		
		m_Titan1DistanceCircle = chassisPieChartGo.transform.FindChild ("PieChart1").GetComponent<BuildCircleMesh> ();
		m_Titan1DistanceText = chassisLegendGo.transform.FindChild("Legend1Text").GetComponent<WELRITECSpriteText>();

		m_Titan2DistanceCircle = chassisPieChartGo.transform.FindChild ("PieChart2").GetComponent<BuildCircleMesh> ();
		m_Titan2DistanceText = chassisLegendGo.transform.FindChild("Legend2Text").GetComponent<WELRITECSpriteText>();
		
		m_Titan3DistanceCircle = chassisPieChartGo.transform.FindChild ("PieChart3").GetComponent<BuildCircleMesh> ();
		m_Titan3DistanceText = chassisLegendGo.transform.FindChild("Legend3Text").GetComponent<WELRITECSpriteText>();

		
		GameObject midPanelGroup = Find("MidPanelGroup").gameObject;
		GameObject distanceTotalGo = Instantiate (m_distanceTotalPrefab) as GameObject;
		GameObject distanceInAirGo = Instantiate (m_distanceInAirPrefab) as GameObject;
		GameObject distanceRunningGo = Instantiate (m_distanceRunningPrefab) as GameObject;
		GameObject distanceZiplinesGo = Instantiate (m_distanceZiplinesPrefab) as GameObject;
		GameObject distanceEnemyTitanGo = Instantiate (m_distanceEnemyTitanPrefab) as GameObject;
		GameObject distanceFriendlyTitanGo = Instantiate (m_distanceFriendlyTitanPrefab) as GameObject;
		
		distanceTotalGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceTotalGroup");
		distanceInAirGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceInAirGroup");
		distanceRunningGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceWallRunningGroup");
		distanceZiplinesGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceZiplinesGroup");
		distanceEnemyTitanGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceEnemyTitanGroup");
		distanceFriendlyTitanGo.transform.parent = midPanelGroup.transform.FindChild ("DistanceFriendlyTitanGroup");
		
		distanceTotalGo.transform.localPosition = Vector3.zero;
		distanceInAirGo.transform.localPosition = Vector3.zero;
		distanceRunningGo.transform.localPosition = Vector3.zero;
		distanceZiplinesGo.transform.localPosition = Vector3.zero;
		distanceEnemyTitanGo.transform.localPosition = Vector3.zero;
		distanceFriendlyTitanGo.transform.localPosition = Vector3.zero;
		
		m_TotalDistanceText = distanceTotalGo.transform.FindChild ("DistanceTotalDataText").GetComponent<WELRITECSpriteText> ();
		m_InAirDistanceText = distanceInAirGo.transform.FindChild ("InAirDataText").GetComponent<WELRITECSpriteText> ();
		m_WallRunningDistanceText = distanceRunningGo.transform.FindChild ("WallRunningDataText").GetComponent<WELRITECSpriteText> ();
		m_ZipliningDistanceText = distanceZiplinesGo.transform.FindChild ("ZipliningDataText").GetComponent<WELRITECSpriteText> ();
		m_EnemyTitanDistanceText = distanceEnemyTitanGo.transform.FindChild ("EnemyTitanDataText").GetComponent<WELRITECSpriteText> ();
		m_FriendlyTitanDistanceText = distanceFriendlyTitanGo.transform.FindChild ("FriendlyTitanDataText").GetComponent<WELRITECSpriteText> ();
		
		// UpdateStatData runs whenever the panel's value changes, which is how the stats get
		// refreshed for display.
		gameObject.GetComponent<UIPanel>().AddValueChangedDelegate (OnPanelValueChanged);
		// DONT USE TransitionDelegate, USE OnPanelValueChanged because otherwise it will begin to animate before transition begins
		GetComponent<UIPanel>().GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionStartDelegate(dismissDelegate);

		// This is the phone-only layout. The two pie groups share one space and are paged with
		// buttons, their headings move into SectionTitle, and the class legend is flipped to left
		// alignment.
		if (BuildInfo.IsPhoneBuild()) {
			// user menu, setup panel buttons and group panels
			GameObject[] availableGroups = {classPieChartGroup, chassisPieChartGroup};
			UIBtnChangePanel btnPrevious = Find("ButtonPrevious").GetComponent<UIBtnChangePanel>();
			UIBtnChangePanel btnNext = Find("ButtonNext").GetComponent<UIBtnChangePanel>();
			LocalizedSpriteText sectionTitle = Find("SectionTitle").GetComponent<LocalizedSpriteText>();

			// change dynamic text to be left aligned
			Transform legendText1 = classLegendGo.transform.Find("Legend1Text");
			Transform legendText2 = classLegendGo.transform.Find("Legend2Text");
			Transform blipTitanPilot = classLegendGo.transform.Find("QuadBlueBlip");
			Transform blipPilot = classLegendGo.transform.Find("QuadGreenBlip");
			legendText1.GetComponent<SpriteText>().alignment = SpriteText.Alignment_Type.Left;
			legendText1.GetComponent<SpriteText>().anchor = SpriteText.Anchor_Pos.Middle_Left;
			legendText2.GetComponent<SpriteText>().alignment = SpriteText.Alignment_Type.Left;
			legendText2.GetComponent<SpriteText>().anchor = SpriteText.Anchor_Pos.Middle_Left;

			// Negating x mirrors each legend label and blip about the legend's centre. This moves
			// them to the opposite side to match the left alignment set above.
			legendText1.localPosition = new Vector3(-legendText1.localPosition.x, legendText1.localPosition.y, legendText1.localPosition.z);
			legendText2.localPosition = new Vector3(-legendText2.localPosition.x, legendText2.localPosition.y, legendText2.localPosition.z);
			blipTitanPilot.localPosition = new Vector3(-blipTitanPilot.localPosition.x, blipTitanPilot.localPosition.y, blipTitanPilot.localPosition.z);
			blipPilot.localPosition = new Vector3(-blipPilot.localPosition.x, blipPilot.localPosition.y, blipPilot.localPosition.z);

			// hide class label from class list
			classLegendGo.transform.FindChild("DistanceByClassText").gameObject.SetActive(false);
			// hide chassis label from chassis list
			chassisLegendGo.transform.FindChild("DistanceByChassisText").gameObject.SetActive(false);

			// show and setup panellist
			m_CurrentGroup = 1;
			// Starting at 1 and stepping by +1 hides the chassis group and wraps to index 0. The
			// panel therefore opens on the class pie with the by-class title.
			ShowGroup(ref m_CurrentGroup, 1, availableGroups, sectionTitle);
			// Both buttons pass m_CurrentGroup by reference, so the paging state persists between
			// clicks. With two groups, either button just flips between them.
			btnPrevious.SetValueChangedDelegate(delegate(IUIObject obj) {
				ShowGroup(ref m_CurrentGroup, -1, availableGroups, sectionTitle);
			});
			btnNext.SetValueChangedDelegate(delegate(IUIObject obj) {
				ShowGroup(ref m_CurrentGroup, 1, availableGroups, sectionTitle);
			});
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// This runs every frame, even before any stats are loaded. With the targets still at 0, it
		// just holds every slice at 0.
		animatePieChart();
	}

	// Show given group from group list and update title text correspondingly.
	private void ShowGroup(ref int group, int next, GameObject[] groups, LocalizedSpriteText title) {
		// The current group is hidden before the index moves. Past the end wraps to 0 and below 0
		// wraps to the last entry: with 2 groups, 1+1 gives 0 and 0-1 gives 1.
		groups[group].SetActive(false);

		group += next;
		if (group >= groups.Length)
			group = 0;
		else if (group < 0)
			group = groups.Length - 1;

		groups[group].SetActive(true);

		// Only index 0 gets the by-class header. Any other index gets the chassis header.
		title.SetLocalizedTextAndTag(group == 0 ? "STATS_HEADER_DISTANCE_BY_CLASS" : "STATS_HEADER_DISTANCE_BY_CHASSIS");
	}

	private void UpdateStatData()
	{
		// Each key defaults to 0 when absent, so an empty store shows 0.00 everywhere and every
		// slice target becomes 0.
		float totalDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.total", 0f);
		float inAirDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.inair", 0f);
		float wallRunningDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.wallrunning", 0f);
		float ziplineDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.ziplining", 0f);
		float onEnemyTitanDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.onenemytitan", 0f);
		float onFriendlyTitanDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.onfriendlytitan", 0f);
		
		m_TotalDistanceText.Text = FormatDistanceString(totalDistance);
		m_InAirDistanceText.Text = FormatDistanceString(inAirDistance);
		m_WallRunningDistanceText.Text = FormatDistanceString(wallRunningDistance);
		m_ZipliningDistanceText.Text = FormatDistanceString(ziplineDistance);
		m_EnemyTitanDistanceText.Text = FormatDistanceString(onEnemyTitanDistance);
		m_FriendlyTitanDistanceText.Text = FormatDistanceString(onFriendlyTitanDistance);
		
		// The two pie updates only set target angles. The visible angles change later, frame by
		// frame, in animatePieChart.
		UpdateDistanceByClass ();
		UpdateChassisDistanceData ();
	}

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        UpdateStatData();
	}

	
	private void OnPanelValueChanged(IUIObject obj)
	{
		UpdateStatData();
	}

	private void dismissDelegate(EZTransition transition)
	{
		// Zeroing the angles as the dismiss transition starts means the next showing grows every
		// slice from empty. The targets themselves are kept.
		m_Titan1DistanceCircle.endAngle = 0;
		m_Titan2DistanceCircle.endAngle = 0;
		m_Titan3DistanceCircle.endAngle = 0;
		m_Class1DistanceCircle.endAngle = 0;
		m_Class2DistanceCircle.endAngle = 0;
	}
	
	private string FormatDistanceString(float distance)
	{
		string localizedString = LocalizationManager.Instance.GetStringByTag("STATS_KILOMETERS_ABBREVIATION");
		
		// The localized unit string carries a "%s1" placeholder, which is replaced with the
		// formatted number, for example "1234.00".
		return localizedString.Replace("%s1", FormatDistanceNumber(distance));
	}

	private string FormatDistanceNumber(float distance) {
		// This always gives two decimals and uses the current culture's decimal separator: 9001
		// becomes "9001.00" and 0.5 becomes "0.50".
		const string format = "{0:0.00}";
		return string.Format(format, distance);
	}
	
	private void UpdateDistanceByClass()
	{
        // The template is filled with the localized label as {0}, the two-decimal distance as {1}
        // and the rounded whole percent as {2}.
        string baseStringFormat = LocalizationManager.Instance.GetStringByTag("{0} {1}km [{2}%]");

        float pilotDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.aspilot", 0f);
        float titanDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.astitantotal", 0f);
	    // If both distances are 0, the divisions below give 0/0 = NaN, and the IsNaN checks turn
	    // that into 0%. For example, pilot 2335 and titan 6666 give a total of 9001, so the legend
	    // shows 26% and 74%.
	    float totalDistance = pilotDistance + titanDistance;
	    float pilotPercent = pilotDistance/totalDistance;
	    string pilotDistanceStr = string.Format(baseStringFormat, 
	                                            LocalizationManager.Instance.GetStringByTag("PILOT"), 
	                                            FormatDistanceNumber(pilotDistance), 
	                                            Mathf.RoundToInt(float.IsNaN(pilotPercent)?0:pilotPercent*100));
        
	    float titanPercent = titanDistance/totalDistance;
        string titanDistanceStr = string.Format(baseStringFormat, 
                                                LocalizationManager.Instance.GetStringByTag("TITAN"), 
                                                FormatDistanceNumber(titanDistance),
                                                Mathf.RoundToInt(float.IsNaN(titanPercent) ? 0 : titanPercent * 100));
        
	    // The larger distance always takes slot 1, which is the first legend line and PieChart1.
	    // On a tie, the titan figure goes first.
	    if(pilotDistance > titanDistance) {
	        m_Class1DistanceText.Text = pilotDistanceStr;
	        m_Class2DistanceText.Text = titanDistanceStr;
	        m_Class1DistanceCircleTarget = ComputeCircleGraphTarget(m_Class1DistanceCircle, pilotDistance, totalDistance);
	        m_Class2DistanceCircleTarget = ComputeCircleGraphTarget(m_Class2DistanceCircle, titanDistance, totalDistance);
	    } else {
            m_Class1DistanceText.Text = titanDistanceStr;
            m_Class2DistanceText.Text = pilotDistanceStr;
            m_Class1DistanceCircleTarget = ComputeCircleGraphTarget(m_Class1DistanceCircle, titanDistance, totalDistance);
            m_Class2DistanceCircleTarget = ComputeCircleGraphTarget(m_Class2DistanceCircle, pilotDistance, totalDistance);
	    }
	}

    private void UpdateChassisDistanceData()
    {
        float stryderDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.astitan[titan_stryder]", 0f);
		float atlasDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.astitan[titan_atlas]", 0f);
		float ogreDistance = TelneTroPersistentDataManager.Instance.GetFloat("distancestats.astitan[titan_ogre]", 0f);
		
		// A zero total makes every percent NaN, which is shown as 0%, and ComputeCircleGraphTarget
		// then returns 0 for each slice.
		float totalDistance = stryderDistance + atlasDistance + ogreDistance;

	    string baseStringFormat = LocalizationManager.Instance.GetStringByTag("{0} {1}km [{2}%]");
	    
	    float stryderPercent = stryderDistance/totalDistance;
        string stryderDistanceStr = string.Format(baseStringFormat, 
	                                            LocalizationManager.Instance.GetStringByTag("STRYDER"), 
	                                            FormatDistanceNumber(stryderDistance), 
	                                            Mathf.RoundToInt(float.IsNaN(stryderPercent)?0:stryderPercent*100));

	    float atlasPercent = atlasDistance/totalDistance;
	    string atlasDistanceStr = string.Format(baseStringFormat, 
                                                LocalizationManager.Instance.GetStringByTag("ATLAS"), 
                                                FormatDistanceNumber(atlasDistance),
                                                Mathf.RoundToInt(float.IsNaN(atlasPercent) ? 0 : atlasPercent * 100));
        
        float ogrePercent = ogreDistance/totalDistance;
        string ogreDistanceStr = string.Format(baseStringFormat, 
                                                LocalizationManager.Instance.GetStringByTag("OGRE"), 
                                                FormatDistanceNumber(ogreDistance),
                                                Mathf.RoundToInt(float.IsNaN(ogrePercent) ? 0 : ogrePercent * 100));
        

        // Each description is paired with its raw distance so the strings can be reordered by
        // distance below.
        TitanDistanceInfo titanInfo1 = new TitanDistanceInfo(stryderDistance, stryderDistanceStr);
        TitanDistanceInfo titanInfo2 = new TitanDistanceInfo(atlasDistance, atlasDistanceStr);
        TitanDistanceInfo titanInfo3 = new TitanDistanceInfo(ogreDistance, ogreDistanceStr);	    

        List<TitanDistanceInfo> allInfos = new List<TitanDistanceInfo>();
        allInfos.Add(titanInfo1);
        allInfos.Add(titanInfo2);
        allInfos.Add(titanInfo3);        

        // This is a single-pass ranking of three entries into max, middle and low indices. A value
        // that reaches the max pushes the old max to middle and the old middle to low. A value
        // that reaches only the middle pushes the old middle to low. Because the tests use >=, a
        // later entry wins a tie, so all zeros rank as 2, 1, 0.
        float maxDistance = 0;
        float middleDistance = 0;
        int maxDistanceIndex = 0;
        int middleDistanceIndex = 0;
        int lowDistanceIndex = 0;
        for (int i = 0; i < allInfos.Count; i++)
        {
            if (allInfos[i].m_distance >= maxDistance)
            {
                lowDistanceIndex = middleDistanceIndex;
                middleDistance = maxDistance;
                middleDistanceIndex = maxDistanceIndex;
                maxDistance = allInfos[i].m_distance;
                maxDistanceIndex = i;
            }
            else if (allInfos[i].m_distance >= middleDistance)
            {
                lowDistanceIndex = middleDistanceIndex;
                middleDistance = allInfos[i].m_distance;
                middleDistanceIndex = i;
            }
            else
            {
                lowDistanceIndex = i;
            }
        }
        
        // Slot 1 gets the largest chassis distance and slot 3 the smallest. For example, stryder
        // 1111, atlas 3333 and ogre 2222 come out as atlas, ogre, stryder.
        List<TitanDistanceInfo> sortedInfos = new List<TitanDistanceInfo>();
        sortedInfos.Add(allInfos[maxDistanceIndex]);
        sortedInfos.Add(allInfos[middleDistanceIndex]);
        sortedInfos.Add(allInfos[lowDistanceIndex]);        
        
        m_Titan1DistanceText.Text = sortedInfos[0].m_distanceDescription;
        m_Titan2DistanceText.Text = sortedInfos[1].m_distanceDescription;
        m_Titan3DistanceText.Text = sortedInfos[2].m_distanceDescription;

        m_Titan1DistanceCircleTarget = ComputeCircleGraphTarget(m_Titan1DistanceCircle, sortedInfos[0].m_distance, totalDistance);
        m_Titan2DistanceCircleTarget = ComputeCircleGraphTarget(m_Titan2DistanceCircle, sortedInfos[1].m_distance, totalDistance);
        m_Titan3DistanceCircleTarget = ComputeCircleGraphTarget(m_Titan3DistanceCircle, sortedInfos[2].m_distance, totalDistance);
    }
    
    private float ComputeCircleGraphTarget(BuildCircleMesh circle, float numerator, float denominator)
	{
		// we are going to quantize the circle mesh to the closest vert.  lets say there are 90 verts, and offsetangle is 0
		// and this is the first time building the circle (vert 0 and 1 for sliceA)
		// lets say we calculate the target angle to be 360 * .2 (72 degrees) on a circle.  we will quantize that
		// to the closest vert... in this case vert number 18.  18/90 * 360 = 72
		if(denominator == 0) {
			circle.endAngle = 0;
			return 0;
		}
		float vertex = circle.elements * (numerator / denominator);
		int roundedVertex = Mathf.RoundToInt(vertex);
		return ((float)roundedVertex / (float)circle.elements) * CIRCLE_GRAPH_MULTIPLIER;
	}

	void animatePieChart()
	{
		// The three chassis slices move as one. If any slice is still 5 or more degrees from its
		// target, all three step 10% of their remaining gap. Once all are within 5 degrees, they
		// snap to their targets. For example, from 0 toward 180 the angle goes 18, 34.2, 48.8, and
		// so on, and the gap drops below 5 after 35 steps. The step is per frame and is not scaled
		// by time.
		if (keepLerping (m_Titan1DistanceCircle.endAngle, m_Titan1DistanceCircleTarget)
			|| keepLerping (m_Titan2DistanceCircle.endAngle, m_Titan2DistanceCircleTarget)
			|| keepLerping (m_Titan3DistanceCircle.endAngle, m_Titan3DistanceCircleTarget))
		{
			m_Titan1DistanceCircle.endAngle = Mathf.Lerp (m_Titan1DistanceCircle.endAngle, m_Titan1DistanceCircleTarget, 0.1f);
			m_Titan2DistanceCircle.endAngle = Mathf.Lerp (m_Titan2DistanceCircle.endAngle, m_Titan2DistanceCircleTarget, 0.1f);
			m_Titan3DistanceCircle.endAngle = Mathf.Lerp (m_Titan3DistanceCircle.endAngle, m_Titan3DistanceCircleTarget, 0.1f);
		}
		else
		{
			m_Titan1DistanceCircle.endAngle = m_Titan1DistanceCircleTarget;
			m_Titan2DistanceCircle.endAngle = m_Titan2DistanceCircleTarget;
			m_Titan3DistanceCircle.endAngle = m_Titan3DistanceCircleTarget;
		}

		// The two class slices follow the same rule as a separate pair, so they can finish at a
		// different frame from the chassis slices.
		if (keepLerping (m_Class1DistanceCircle.endAngle, m_Class1DistanceCircleTarget)
			|| keepLerping (m_Class2DistanceCircle.endAngle, m_Class2DistanceCircleTarget))
		{
			m_Class1DistanceCircle.endAngle = Mathf.Lerp (m_Class1DistanceCircle.endAngle, m_Class1DistanceCircleTarget, 0.1f);
			m_Class2DistanceCircle.endAngle = Mathf.Lerp (m_Class2DistanceCircle.endAngle, m_Class2DistanceCircleTarget, 0.1f);
		}
		else
		{
			m_Class1DistanceCircle.endAngle = m_Class1DistanceCircleTarget;
			m_Class2DistanceCircle.endAngle = m_Class2DistanceCircleTarget;
		}
	}

	private bool keepLerping(float a, float b)
	{
		// The threshold is 5 degrees on the absolute gap, so it applies whether a slice is growing
		// or shrinking.
		if (Mathf.Abs (a - b) < 5)
				return false;
		return true;
	}

	/// <summary>
	/// This pairs one chassis's raw distance with its formatted legend line so both stay together
	/// when ranked.
	/// </summary>
	private struct TitanDistanceInfo
    {
        public float          m_distance;
        public string         m_distanceDescription;

        public TitanDistanceInfo(float distance, string distanceDescription)
        {
            m_distance = distance;
            m_distanceDescription = distanceDescription;
        }
    }
    
    public void SetDebugDistanceStats()
    {
        // This writes a string value for each of the eleven keys that UpdateStatData and its
        // helpers read. The values are consistent with each other: 3333+2222+1111 equals the
        // astitantotal of 6666, and 2335+6666 equals the total of 9001.
        TelneTroPersistentDataManager.Instance.Put("distancestats.total", "9001");
        TelneTroPersistentDataManager.Instance.Put("distancestats.inair", "1234");
        TelneTroPersistentDataManager.Instance.Put("distancestats.wallrunning", "1324");
        TelneTroPersistentDataManager.Instance.Put("distancestats.ziplining", "2310");
        TelneTroPersistentDataManager.Instance.Put("distancestats.onenemytitan", "1324");
        TelneTroPersistentDataManager.Instance.Put("distancestats.onfriendlytitan", "2413");
        TelneTroPersistentDataManager.Instance.Put("distancestats.astitan[titan_stryder]", "3333");
        TelneTroPersistentDataManager.Instance.Put("distancestats.astitan[titan_atlas]", "2222");
        TelneTroPersistentDataManager.Instance.Put("distancestats.astitan[titan_ogre]", "1111");
        TelneTroPersistentDataManager.Instance.Put("distancestats.aspilot", "2335");
        TelneTroPersistentDataManager.Instance.Put("distancestats.astitantotal", "6666");
    }

}
