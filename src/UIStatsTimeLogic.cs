/*
 * Shows the player's stored time statistics on a stats panel: four total-time labels plus two
 * animated pie charts, one splitting time between pilot and titan and one splitting titan time
 * across three chassis. Start instantiates the chart, legend and time prefabs under named children
 * and caches their circle and text components. UpdateStatData reads the persisted values and fills
 * the labels, and the two chart methods turn each share into a target angle. Update then eases
 * each circle's endAngle toward its target every frame. On phone builds only one chart group is
 * visible at a time, and the previous and next buttons cycle between the two.
 */
using System;
using System.Collections.Generic;
using WELRITEC;
using UnityEngine;

public class UIStatsTimeLogic : MonoBehaviour
{
	private const float EFFICIENCY_MEASURE = 0.016666668f;

	/// <summary>
	/// Degrees in a full circle, used to turn a slice's share of the chart into the end angle of
	/// its circle mesh.
	/// </summary>
	private const int CIRCLE_GRAPH_MULTIPLIER = 360;

	/// <summary>
	/// Prefabs that Start instantiates and parents under the matching named children of this panel.
	/// </summary>
	public GameObject m_classPieChartPrefab;

	public GameObject m_chassisPieChartPrefab;

	public GameObject m_classLegendPrefab;

	public GameObject m_chassisLegendPrefab;

	public GameObject m_timePlayedPrefab;

	public GameObject m_timeInAirPrefab;

	public GameObject m_timeRunningPrefab;

	public GameObject m_timeHangingPrefab;

	/// <summary>
	/// Index into the phone build's two-entry group array: 0 is the class chart, 1 is the chassis
	/// chart.
	/// </summary>
	private int m_CurrentGroup;

	/// <summary>
	/// Slot 1 always holds the larger share in each chart; the slots are filled by rank, not by
	/// pilot, titan or chassis name.
	/// </summary>
	private BuildCircleMesh m_Class1TimeCircle;

	private BuildCircleMesh m_Class2TimeCircle;

	private TelneTro.WELRITECSpriteText m_Class1TimeText;

	private TelneTro.WELRITECSpriteText m_Class2TimeText;

	private BuildCircleMesh m_Titan1TimeCircle;

	private BuildCircleMesh m_Titan2TimeCircle;

	private BuildCircleMesh m_Titan3TimeCircle;

	private TelneTro.WELRITECSpriteText m_Titan1TimeText;

	private TelneTro.WELRITECSpriteText m_Titan2TimeText;

	private TelneTro.WELRITECSpriteText m_Titan3TimeText;

	/// <summary>
	/// End angles in degrees that animatePieChart eases the matching circles toward; the chart
	/// update methods set them.
	/// </summary>
	private float m_Titan1TimeCircleTarget = 0f;

	private float m_Titan2TimeCircleTarget = 0f;

	private float m_Titan3TimeCircleTarget = 0f;

	private float m_Class1TimeCircleTarget = 0f;

	private float m_Class2TimeCircleTarget = 0f;

	private TelneTro.WELRITECSpriteText m_TotalTimeText;

	private TelneTro.WELRITECSpriteText m_InAirTimeText;

	private TelneTro.WELRITECSpriteText m_WallRunningTimeText;

	private TelneTro.WELRITECSpriteText m_WallHangingTimeText;

	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one returned.
	/// </summary>
	private static UIStatsTimeLogic sUIStatsTimeLogic = null;

	public static UIStatsTimeLogic Instance
	{
		get
		{
			return UIStatsTimeLogic.sUIStatsTimeLogic;
		}
	}

	private UIStatsTimeLogic()
	{
	}

	private void Awake()
	{
		UIStatsTimeLogic.sUIStatsTimeLogic = this;
	}

	/// <summary>
	/// Registration is paired with OnDisable, so a language change while the panel is enabled
	/// rebuilds all localized labels.
	/// </summary>
	private void OnEnable()
	{
		TelneTro.LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(new TelneTro.LocalizationManager.LocalizationLanguageChangedCallbackDelegate(this.LocalizationLanguageChanged));
	}

	private void OnDisable()
	{
		TelneTro.LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(new TelneTro.LocalizationManager.LocalizationLanguageChangedCallbackDelegate(this.LocalizationLanguageChanged));
	}

	private void LocalizationLanguageChanged(TelneTro.Language lang)
	{
		this.UpdateStatData();
	}

	/// <summary>
	/// Looks up a direct child by name and logs an error naming the child and this object if it is
	/// absent; it still returns null in that case.
	/// </summary>
	private Transform Find(string child)
	{
		Transform found = base.transform.FindChild(child);
		if (found == null)
		{
			Debug.LogError("ERROR: Missing " + child + " in " + base.transform.name);
		}
		return found;
	}

	/// <summary>
	/// Each prefab instance is parented first and then set to local zero, so it sits exactly at its
	/// anchor child's origin. Every cached circle and text must exist before UpdateStatData,
	/// animatePieChart or dismissDelegate run, since those use them without checks.
	/// </summary>
	private void Start()
	{
		GameObject classGroup = this.Find("ClassPieChartGroup").gameObject;
		GameObject classPieChart = UnityEngine.Object.Instantiate(this.m_classPieChartPrefab) as GameObject;
		GameObject classLegend = UnityEngine.Object.Instantiate(this.m_classLegendPrefab) as GameObject;
		classPieChart.transform.parent = classGroup.transform.FindChild("ClassPieChart");
		classLegend.transform.parent = classGroup.transform.FindChild("ClassPieLegend");
		classPieChart.transform.localPosition = Vector3.zero;
		classLegend.transform.localPosition = Vector3.zero;
		this.m_Class1TimeCircle = classPieChart.transform.FindChild("PieChart1").GetComponent<BuildCircleMesh>();
		this.m_Class1TimeText = classLegend.transform.FindChild("Legend1Text").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_Class2TimeCircle = classPieChart.transform.FindChild("PieChart2").GetComponent<BuildCircleMesh>();
		this.m_Class2TimeText = classLegend.transform.FindChild("Legend2Text").GetComponent<TelneTro.WELRITECSpriteText>();
		GameObject chassisGroup = this.Find("ChassisPieChartGroup").gameObject;
		GameObject chassisPieChart = UnityEngine.Object.Instantiate(this.m_chassisPieChartPrefab) as GameObject;
		GameObject chassisLegend = UnityEngine.Object.Instantiate(this.m_chassisLegendPrefab) as GameObject;
		chassisPieChart.transform.parent = chassisGroup.transform.FindChild("ChassisPieChart");
		chassisLegend.transform.parent = chassisGroup.transform.FindChild("ChassisPieLegend");
		chassisPieChart.transform.localPosition = Vector3.zero;
		chassisLegend.transform.localPosition = Vector3.zero;
		this.m_Titan1TimeCircle = chassisPieChart.transform.FindChild("PieChart1").GetComponent<BuildCircleMesh>();
		this.m_Titan1TimeText = chassisLegend.transform.FindChild("Legend1Text").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_Titan2TimeCircle = chassisPieChart.transform.FindChild("PieChart2").GetComponent<BuildCircleMesh>();
		this.m_Titan2TimeText = chassisLegend.transform.FindChild("Legend2Text").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_Titan3TimeCircle = chassisPieChart.transform.FindChild("PieChart3").GetComponent<BuildCircleMesh>();
		this.m_Titan3TimeText = chassisLegend.transform.FindChild("Legend3Text").GetComponent<TelneTro.WELRITECSpriteText>();
		GameObject midPanelGroup = this.Find("MidPanelGroup").gameObject;
		GameObject timePlayed = UnityEngine.Object.Instantiate(this.m_timePlayedPrefab) as GameObject;
		GameObject timeInAir = UnityEngine.Object.Instantiate(this.m_timeInAirPrefab) as GameObject;
		GameObject timeRunning = UnityEngine.Object.Instantiate(this.m_timeRunningPrefab) as GameObject;
		GameObject timeHanging = UnityEngine.Object.Instantiate(this.m_timeHangingPrefab) as GameObject;
		timePlayed.transform.parent = midPanelGroup.transform.FindChild("TimePlayedGroup");
		timeInAir.transform.parent = midPanelGroup.transform.FindChild("TimeInAirGroup");
		timeRunning.transform.parent = midPanelGroup.transform.FindChild("TimeWallRunningGroup");
		timeHanging.transform.parent = midPanelGroup.transform.FindChild("TimeWallhangingGroup");
		timePlayed.transform.localPosition = Vector3.zero;
		timeInAir.transform.localPosition = Vector3.zero;
		timeRunning.transform.localPosition = Vector3.zero;
		timeHanging.transform.localPosition = Vector3.zero;
		this.m_TotalTimeText = timePlayed.transform.FindChild("TimePlayedDataText").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_InAirTimeText = timeInAir.transform.FindChild("InAirDataText").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_WallRunningTimeText = timeRunning.transform.FindChild("WallRunningDataText").GetComponent<TelneTro.WELRITECSpriteText>();
		this.m_WallHangingTimeText = timeHanging.transform.FindChild("WallhangingDataText").GetComponent<TelneTro.WELRITECSpriteText>();
		// Any value change on this panel reloads the stats, so the labels and targets come from
		// fresh persisted data.
		base.gameObject.GetComponent<UIPanel>().AddValueChangedDelegate(new EZValueChangedDelegate(this.OnPanelValueChanged));
		base.GetComponent<UIPanel>().GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionStartDelegate(new EZTransition.OnTransitionStartDelegate(this.dismissDelegate));
		// On phone builds the class legend text and blips are mirrored across the local x axis and
		// left-aligned, and both legend headers are hidden. The section title then carries the
		// group name, set by ShowGroup.
		if (TelneTro.BuildInfo.IsPhoneBuild())
		{
			GameObject[] availableGroups = new GameObject[]
			{
				classGroup,
				chassisGroup
			};
			UIBtnChangePanel buttonPrev = this.Find("ButtonPrevious").GetComponent<UIBtnChangePanel>();
			UIBtnChangePanel buttonNext = this.Find("ButtonNext").GetComponent<UIBtnChangePanel>();
			TelneTro.LocalizedSpriteText sectionTitle = this.Find("SectionTitle").GetComponent<TelneTro.LocalizedSpriteText>();
			Transform legend1Text = classLegend.transform.Find("Legend1Text");
			Transform legend2Text = classLegend.transform.Find("Legend2Text");
			Transform blueBlip = classLegend.transform.Find("QuadBlueBlip");
			Transform greenBlip = classLegend.transform.Find("QuadGreenBlip");
			legend1Text.GetComponent<SpriteText>().alignment = SpriteText.Alignment_Type.Left;
			legend1Text.GetComponent<SpriteText>().anchor = SpriteText.Anchor_Pos.Middle_Left;
			legend2Text.GetComponent<SpriteText>().alignment = SpriteText.Alignment_Type.Left;
			legend2Text.GetComponent<SpriteText>().anchor = SpriteText.Anchor_Pos.Middle_Left;
			legend1Text.localPosition = new Vector3(-legend1Text.localPosition.x, legend1Text.localPosition.y, legend1Text.localPosition.z);
			legend2Text.localPosition = new Vector3(-legend2Text.localPosition.x, legend2Text.localPosition.y, legend2Text.localPosition.z);
			blueBlip.localPosition = new Vector3(-blueBlip.localPosition.x, blueBlip.localPosition.y, blueBlip.localPosition.z);
			greenBlip.localPosition = new Vector3(-greenBlip.localPosition.x, greenBlip.localPosition.y, greenBlip.localPosition.z);
			classLegend.transform.FindChild("TimeByClassText").gameObject.SetActive(false);
			chassisLegend.transform.FindChild("TimeByChassisText").gameObject.SetActive(false);
			// Starting at 1 and stepping +1 hides the chassis group and wraps to 0, so the class
			// group is shown first with the title "TIME BY CLASS".
			this.m_CurrentGroup = 1;
			this.ShowGroup(ref this.m_CurrentGroup, 1, availableGroups, sectionTitle);
			// Both buttons share m_CurrentGroup through ref, so either direction continues from
			// whichever group is currently shown.
			buttonPrev.SetValueChangedDelegate(delegate(IUIObject x)
			{
				this.ShowGroup(ref this.m_CurrentGroup, -1, availableGroups, sectionTitle);
			});
			buttonNext.SetValueChangedDelegate(delegate(IUIObject x)
			{
				this.ShowGroup(ref this.m_CurrentGroup, 1, availableGroups, sectionTitle);
			});
		}
	}

	private void Update()
	{
		this.animatePieChart();
	}

	/// <summary>
	/// Hides the current group, steps by next and wraps at both ends. With two groups, stepping -1
	/// from 0 gives 1, and stepping +1 from 1 gives 0. The title tag is chosen from the new index.
	/// </summary>
	private void ShowGroup(ref int group, int next, GameObject[] groups, TelneTro.LocalizedSpriteText title)
	{
		groups[group].SetActive(false);
		group += next;
		if (group >= groups.Length)
		{
			group = 0;
		}
		else if (group < 0)
		{
			group = groups.Length - 1;
		}
		groups[group].SetActive(true);
		title.SetLocalizedTextAndTag((group != 0) ? "TIME BY CHASSIS" : "TIME BY CLASS");
	}

	/// <summary>
	/// The four totals are shown as raw stored values through TimeFormatter. The two chart methods
	/// then refill their legends and reset the circle targets.
	/// </summary>
	private void UpdateStatData()
	{
		float totalTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.total", 0f);
		float inAirTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.inair", 0f);
		float wallRunningTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.wallrunning", 0f);
		float wallHangingTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.wallhanging", 0f);
		this.m_TotalTimeText.Text = TimeFormatter.FormatTimeString(totalTime);
		this.m_InAirTimeText.Text = TimeFormatter.FormatTimeString(inAirTime);
		this.m_WallRunningTimeText.Text = TimeFormatter.FormatTimeString(wallRunningTime);
		this.m_WallHangingTimeText.Text = TimeFormatter.FormatTimeString(wallHangingTime);
		this.UpdateTimeByClass();
		this.UpdateChassisTimeData();
	}

	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		this.UpdateStatData();
	}

	private void OnPanelValueChanged(IUIObject obj)
	{
		this.UpdateStatData();
	}

	/// <summary>
	/// Zeroes the drawn angles but keeps the targets, so on the next updates the slices grow again
	/// from empty toward the same targets.
	/// </summary>
	private void dismissDelegate(EZTransition transition)
	{
		this.m_Titan1TimeCircle.endAngle = 0f;
		this.m_Titan2TimeCircle.endAngle = 0f;
		this.m_Titan3TimeCircle.endAngle = 0f;
		this.m_Class1TimeCircle.endAngle = 0f;
		this.m_Class2TimeCircle.endAngle = 0f;
	}

	/// <summary>
	/// Treats fTime as hours: the whole part becomes hours and the fraction times 60 is truncated
	/// to minutes. For fTime 1.25 and fTotal 5 the result is 1 h, 15 min and ratio 25. A zero total
	/// gives ratio 0 instead of dividing, and a NaN fraction also maps to 0.
	/// </summary>
	private void GetTimeInfo(float fTime, float fTotal, out int hours, out int minutes, out int ratio)
	{
		hours = Mathf.FloorToInt(fTime);
		minutes = (int)((fTime - Mathf.Floor(fTime)) * 60f);
		if (fTotal == 0f)
		{
			ratio = 0;
			return;
		}
		float fraction = fTime / fTotal;
		// Each ratio is rounded on its own, so the shares in one chart need not add to 100. Three
		// equal times each show 33.
		ratio = Mathf.RoundToInt((float.IsNaN(fraction) ? 0f : (fraction * 100f)));
	}

	private void UpdateTimeByClass()
	{
		// The class chart's total is pilot time plus total titan time. It does not use the
		// timestats.total value shown in the mid panel.
		float pilotTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.aspilot", 0f);
		float titanTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.astitantotal", 0f);
		float fTotal = pilotTime + titanTime;
		// The localized format takes the name, hours, minutes and percent as placeholders 0 to 3.
		string format = TelneTro.LocalizationManager.Instance.GetStringByTag("{0} {1}H {2}M [{3}%]");
		int hours;
		int minutes;
		int ratio;
		this.GetTimeInfo(pilotTime, fTotal, out hours, out minutes, out ratio);
		string pilotText = string.Format(format, new object[]
		{
			TelneTro.LocalizationManager.Instance.GetStringByTag("PILOT"),
			hours,
			minutes,
			ratio
		});
		this.GetTimeInfo(titanTime, fTotal, out hours, out minutes, out ratio);
		string titanText = string.Format(format, new object[]
		{
			TelneTro.LocalizationManager.Instance.GetStringByTag("TITAN"),
			hours,
			minutes,
			ratio
		});
		// The larger share goes to slot 1. On a tie, including both zero, titan takes slot 1
		// through the else branch.
		if (pilotTime > titanTime)
		{
			this.m_Class1TimeText.Text = pilotText;
			this.m_Class2TimeText.Text = titanText;
			this.m_Class1TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Class1TimeCircle, pilotTime, fTotal);
			this.m_Class2TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Class2TimeCircle, titanTime, fTotal);
		}
		else
		{
			this.m_Class1TimeText.Text = titanText;
			this.m_Class2TimeText.Text = pilotText;
			this.m_Class1TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Class1TimeCircle, titanTime, fTotal);
			this.m_Class2TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Class2TimeCircle, pilotTime, fTotal);
		}
	}

	/// <summary>
	/// The three chassis times are ranked and written to slots 1 to 3 in descending order, with
	/// each text kept next to its time in TitanTimeInfo.
	/// </summary>
	private void UpdateChassisTimeData()
	{
		float stryderTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.astitan[titan_stryder]", 0f);
		float atlasTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.astitan[titan_atlas]", 0f);
		float ogreTime = TelneTro.TelneTroPersistentDataManager.Instance.GetFloat("timestats.astitan[titan_ogre]", 0f);
		float fTotal = stryderTime + atlasTime + ogreTime;
		string format = TelneTro.LocalizationManager.Instance.GetStringByTag("{0} {1}H {2}M [{3}%]");
		int hours;
		int minutes;
		int ratio;
		this.GetTimeInfo(stryderTime, fTotal, out hours, out minutes, out ratio);
		string stryderText = string.Format(format, new object[]
		{
			TelneTro.LocalizationManager.Instance.GetStringByTag("STRYDER"),
			hours,
			minutes,
			ratio
		});
		this.GetTimeInfo(atlasTime, fTotal, out hours, out minutes, out ratio);
		string atlasText = string.Format(format, new object[]
		{
			TelneTro.LocalizationManager.Instance.GetStringByTag("ATLAS"),
			hours,
			minutes,
			ratio
		});
		this.GetTimeInfo(ogreTime, fTotal, out hours, out minutes, out ratio);
		string ogreText = string.Format(format, new object[]
		{
			TelneTro.LocalizationManager.Instance.GetStringByTag("OGRE"),
			hours,
			minutes,
			ratio
		});
		UIStatsTimeLogic.TitanTimeInfo stryderInfo = new UIStatsTimeLogic.TitanTimeInfo(stryderTime, stryderText);
		UIStatsTimeLogic.TitanTimeInfo atlasInfo = new UIStatsTimeLogic.TitanTimeInfo(atlasTime, atlasText);
		UIStatsTimeLogic.TitanTimeInfo ogreInfo = new UIStatsTimeLogic.TitanTimeInfo(ogreTime, ogreText);
		List<UIStatsTimeLogic.TitanTimeInfo> titanInfos = new List<UIStatsTimeLogic.TitanTimeInfo>();
		titanInfos.Add(stryderInfo);
		titanInfos.Add(atlasInfo);
		titanInfos.Add(ogreInfo);
		float highestTime = 0f;
		float secondTime = 0f;
		int highestIndex = 0;
		int secondIndex = 0;
		int thirdIndex = 0;
		// A single pass that tracks the highest and second-highest times and pushes displaced
		// indices down. For times [5, 9, 2], index 0 leads first, then 9 moves it to second, and 2
		// falls to third, giving order [1, 0, 2]. Because both tests use >=, a tie moves the later
		// entry ahead. With all three at zero the order is [2, 1, 0].
		for (int i = 0; i < titanInfos.Count; i++)
		{
			if (titanInfos[i].m_TimeUsed >= highestTime)
			{
				thirdIndex = secondIndex;
				secondTime = highestTime;
				secondIndex = highestIndex;
				highestTime = titanInfos[i].m_TimeUsed;
				highestIndex = i;
			}
			else if (titanInfos[i].m_TimeUsed >= secondTime)
			{
				thirdIndex = secondIndex;
				secondTime = titanInfos[i].m_TimeUsed;
				secondIndex = i;
			}
			else
			{
				thirdIndex = i;
			}
		}
		List<UIStatsTimeLogic.TitanTimeInfo> sortedInfos = new List<UIStatsTimeLogic.TitanTimeInfo>();
		sortedInfos.Add(titanInfos[highestIndex]);
		sortedInfos.Add(titanInfos[secondIndex]);
		sortedInfos.Add(titanInfos[thirdIndex]);
		this.m_Titan1TimeText.Text = sortedInfos[0].m_TimeDescription;
		this.m_Titan2TimeText.Text = sortedInfos[1].m_TimeDescription;
		this.m_Titan3TimeText.Text = sortedInfos[2].m_TimeDescription;
		this.m_Titan1TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Titan1TimeCircle, sortedInfos[0].m_TimeUsed, fTotal);
		this.m_Titan2TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Titan2TimeCircle, sortedInfos[1].m_TimeUsed, fTotal);
		this.m_Titan3TimeCircleTarget = this.ComputeCircleGraphTarget(this.m_Titan3TimeCircle, sortedInfos[2].m_TimeUsed, fTotal);
	}

	/// <summary>
	/// Snaps the share to the nearest whole number of the circle's mesh elements before converting
	/// it to degrees, so a slice ends on a segment edge. With 36 elements and a share of 1/3 this
	/// gives 12 elements, then 12/36 × 360 = 120. A zero denominator also sets the circle's angle
	/// to 0 at once rather than animating.
	/// </summary>
	private float ComputeCircleGraphTarget(BuildCircleMesh circle, float numerator, float denominator)
	{
		if (denominator == 0f)
		{
			circle.endAngle = 0f;
			return 0f;
		}
		float scaledElements = circle.elements * (numerator / denominator);
		int roundedElements = Mathf.RoundToInt(scaledElements);
		return (float)roundedElements / (float)circle.elements * CIRCLE_GRAPH_MULTIPLIER;
	}

	/// <summary>
	/// Each chart moves as a unit. While any of its circles is 5 or more degrees from its target,
	/// every circle in that chart moves 10% of its remaining gap per frame. Once all are within 5
	/// degrees, they snap to their targets. From 0 toward 120, the first frame reaches 12 and the
	/// second 22.8.
	/// </summary>
	private void animatePieChart()
	{
		if (this.keepLerping(this.m_Titan1TimeCircle.endAngle, this.m_Titan1TimeCircleTarget) || this.keepLerping(this.m_Titan2TimeCircle.endAngle, this.m_Titan2TimeCircleTarget) || this.keepLerping(this.m_Titan3TimeCircle.endAngle, this.m_Titan3TimeCircleTarget))
		{
			this.m_Titan1TimeCircle.endAngle = Mathf.Lerp(this.m_Titan1TimeCircle.endAngle, this.m_Titan1TimeCircleTarget, 0.1f);
			this.m_Titan2TimeCircle.endAngle = Mathf.Lerp(this.m_Titan2TimeCircle.endAngle, this.m_Titan2TimeCircleTarget, 0.1f);
			this.m_Titan3TimeCircle.endAngle = Mathf.Lerp(this.m_Titan3TimeCircle.endAngle, this.m_Titan3TimeCircleTarget, 0.1f);
		}
		else
		{
			this.m_Titan1TimeCircle.endAngle = this.m_Titan1TimeCircleTarget;
			this.m_Titan2TimeCircle.endAngle = this.m_Titan2TimeCircleTarget;
			this.m_Titan3TimeCircle.endAngle = this.m_Titan3TimeCircleTarget;
		}
		if (this.keepLerping(this.m_Class1TimeCircle.endAngle, this.m_Class1TimeCircleTarget) || this.keepLerping(this.m_Class2TimeCircle.endAngle, this.m_Class2TimeCircleTarget))
		{
			this.m_Class1TimeCircle.endAngle = Mathf.Lerp(this.m_Class1TimeCircle.endAngle, this.m_Class1TimeCircleTarget, 0.1f);
			this.m_Class2TimeCircle.endAngle = Mathf.Lerp(this.m_Class2TimeCircle.endAngle, this.m_Class2TimeCircleTarget, 0.1f);
		}
		else
		{
			this.m_Class1TimeCircle.endAngle = this.m_Class1TimeCircleTarget;
			this.m_Class2TimeCircle.endAngle = this.m_Class2TimeCircleTarget;
		}
	}

	/// <summary>
	/// Returns true while the gap is at least 5 degrees. Below that the lerp is replaced by a
	/// direct snap, so the animation finishes in a bounded number of frames.
	/// </summary>
	private bool keepLerping(float a, float b)
	{
		return Mathf.Abs(a - b) >= 5f;
	}

	/// <summary>
	/// Writes fixed string values into the persisted time keys read by UpdateStatData and the chart
	/// methods, replacing whatever the player had stored.
	/// </summary>
	public void SetDebugTimeStats()
	{
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.total", "72001830");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.inair", "7201800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.wallrunning", "7201800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.wallhanging", "3601800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.astitan[titan_stryder]", "10801800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.astitan[titan_atlas]", "7201800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.astitan[titan_ogre]", "5401800");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.aspilot", "54000030");
		TelneTro.TelneTroPersistentDataManager.Instance.Put("timestats.astitantotal", "18001800");
	}

	/// <summary>
	/// Keeps a chassis time and its formatted legend text together, so ranking by time carries the
	/// matching text with it.
	/// </summary>
	private struct TitanTimeInfo
	{
		public float m_TimeUsed;

		public string m_TimeDescription;

		public TitanTimeInfo(float timeUsed, string timeDescription)
		{
			this.m_TimeUsed = timeUsed;
			this.m_TimeDescription = timeDescription;
		}
	}
}
