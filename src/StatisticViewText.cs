/*
 * Shows statistic values from persistent data in a sprite text. Start registers for changes to two
 * data vars, and the text refreshes on each change, or when the object becomes visible if that is
 * enabled. UpdateText looks up each key's stored string and uses the key itself when nothing is
 * stored. It can turn the first value into a time, works out a numerator/denominator ratio, and
 * sums or averages the listed statistics. It then shows the format string filled with these, else
 * the ratio, else "first / second", else the first value alone.
 */
using UnityEngine;
using System.Collections.Generic;
using TelneTro;

public class StatisticViewText : MonoBehaviour {
	
    public WELRITECSpriteText spriteText;

    /// <summary>
    /// Format arguments are {0} the first statistic, {1} the second, {2} the aggregate float and
    /// {3} the ratio text, which is null when no valid ratio exists.
    /// </summary>
    public string m_FormatString = string.Empty;
    public bool m_UpdateOnBecameVisible = false;
    public string m_Statistic1Id;
    public string m_Statistic2Id;
    public bool m_TreatStatisticAsTime = false;
    public string m_Numerator;
    public string m_Denominator;
    public bool m_IsPercentage = false;
    public bool m_TreatAggregateAsAverage = false;
    public bool m_CapPercentageAt100 = false; // If accuracy goes over 100, then cap it at 100
    public List<string> m_aggregatedStatistics;
    private string m_Statistic1String;
    private string m_Statistic2String;
    private string m_NumeratorString;
    private string m_DenominatorString;
	
    // Use this for initialization
    void Start () {
        m_Statistic1String = m_Statistic1Id;
        m_Statistic2String = m_Statistic2Id;
		TelneTroMessageController.Instance.RegisterForDataVarChanges(m_Statistic1Id, new TelneTroMessageController.DataVarChangedCallback(Stat1Changed));
		TelneTroMessageController.Instance.RegisterForDataVarChanges(m_Statistic2Id, new TelneTroMessageController.DataVarChangedCallback(Stat2Changed));
    }
	
    void OnBecameVisible () {
        if (m_UpdateOnBecameVisible)
        {
            UpdateText();
        }
    }
	
    public virtual void UpdateText () {
        // When the first id equals the localized not-applicable text, that text is shown as is and
        // nothing else is computed.
        if (m_Statistic1Id == LocalizationManager.Instance.GetStringByTag("STATS_NOT_APPLICABLE"))
        {
            spriteText.Text = m_Statistic1Id;
            return;
        }
		
        if (m_Statistic1Id != null && m_Statistic1Id.Length > 0) {
			m_Statistic1String = GetStringStatValueFromKey(m_Statistic1Id);
			
			if (m_TreatStatisticAsTime)
			{
	            float hours = 0.0f;
				// Traced through FormatTimeString, a stored "26.5" hours shows as 1 day, 2 hours,
				// 30 minutes in the localized day/hour/minute format.
				WELRITECConvert.StringToFloat(m_Statistic1String, out hours, true);
				m_Statistic1String = WELRITEC.TimeFormatter.FormatTimeString(hours);
			}
		}
        if (m_Statistic2Id != null && m_Statistic2Id.Length > 0) {
            m_Statistic2String = GetStringStatValueFromKey(m_Statistic2Id);
		}
		
        // A key with no stored value falls back to its own text, which gives a ratio only if that
        // text parses as a number.
        m_NumeratorString = GetStringStatValueFromKey(m_Numerator);
        m_DenominatorString = GetStringStatValueFromKey(m_Denominator);
		
		string ratioText = null;
        if (m_NumeratorString != null && m_DenominatorString != null && m_NumeratorString.Length > 0 && m_DenominatorString.Length > 0) {
			float numeratorValue = 0.0f;
			float denomintorValue = 0.0f;
			bool validNumerator = WELRITECConvert.StringToFloat(m_NumeratorString, out numeratorValue, true);
			bool validDenominator = WELRITECConvert.StringToFloat(m_DenominatorString, out denomintorValue, true);
            if (validNumerator && validDenominator) {
                float accuracy = numeratorValue / denomintorValue;
				
				// for reseting/blank data
                if (denomintorValue <= 0.0f) {
                    accuracy = 0.0f;
				}
				
                if (m_IsPercentage) {
                    if (m_CapPercentageAt100) {
                        accuracy = Mathf.Min(accuracy, 1.0f);
					}
					
                    // P0 scales by 100 with no decimals, so 45/50 = 0.9 shows as about 90%, while
                    // F1 would show 0.9.
                    ratioText = string.Format("{0:P0}", accuracy);
				} else {
					ratioText = string.Format("{0:F1}", accuracy);
				}
            }
        }
		
        float statAggregated = 0.0f;
        if (m_aggregatedStatistics != null && m_aggregatedStatistics.Count > 0) {
			foreach (var aggregatedStat in m_aggregatedStatistics)
			{
                // Missing keys add 0 but still count in the average's divisor.
                statAggregated += GetFloatStatValueFromKey(aggregatedStat);
			}
			if (m_TreatAggregateAsAverage) {
                statAggregated = statAggregated / m_aggregatedStatistics.Count;
			}
		}
		
        string formattedString = m_Statistic1String;
        if (m_FormatString != null && m_FormatString.Length > 0) {
            formattedString = string.Format(m_FormatString, m_Statistic1String, m_Statistic2String, statAggregated, ratioText);
        } else if (ratioText != null) {
            formattedString = ratioText;
        } else if (m_Statistic2String != null && m_Statistic2String.Length > 0) {
            formattedString = m_Statistic1String + " / " + m_Statistic2String;
		}
		spriteText.Text = formattedString;
    }

    protected string GetStringStatValueFromKey(string statId) {
		if (statId != null && statId.Length > 0) {
			string retString = TelneTroPersistentDataManager.Instance.GetString(statId, null);
			return (retString != null && retString.Length > 0) ? retString : statId;
        }
		
		return statId;
    }

    protected float GetFloatStatValueFromKey(string statId) {
		if (statId != null && statId.Length > 0) {
			return TelneTroPersistentDataManager.Instance.GetFloat(statId, 0.0f);
		}
		
		return 0.0f;
    }
	
    protected void Stat1Changed(string name, string value){
		// Unity's overloaded == makes a destroyed component compare equal to null, so a callback
		// arriving after destruction is ignored.
		if (this == null) {
			return;
		}
		// UpdateText re-reads the stored value whenever the id is non-empty, replacing this
		// callback value.
		m_Statistic1String = value;
        UpdateText();
    }

    protected void Stat2Changed(string name, string value){
        if (this == null) {
            return;
        }
        m_Statistic2String = value;
        UpdateText();
    }
}
