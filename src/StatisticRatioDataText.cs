/*
 * Shows the ratio of two stats looked up by key, formatted to one decimal place. It shows an empty
 * string when either value is null, empty or fails to parse.
 */
using WELRITEC;
using TelneTro;
using UnityEngine;

public class StatisticRatioDataText : StatisticViewText
{
	public string m_RatioNumerator = null;
	public string m_RatioDenominator = null;
	
	public override void UpdateText()
	{
		string numeratorText = GetStringStatValueFromKey(m_RatioNumerator);
		string denominatorText = GetStringStatValueFromKey(m_RatioDenominator);
		string prettyNumber = string.Empty;
		if (numeratorText != null && denominatorText != null && numeratorText.Length > 0 && denominatorText.Length > 0)
		{
			float numerator 	= 0;
			float denominator 	= 0;
			bool validNumerator = WELRITECConvert.StringToFloat(numeratorText, out numerator, true);
			bool validDenominator = WELRITECConvert.StringToFloat(denominatorText, out denominator, true);
			
			if (validNumerator && validDenominator)
			{
				// A zero denominator shows 0.0 instead of dividing; otherwise, for example, 7 over
				// 2 shows 3.5.
				if (denominator == 0)
				{
					numerator = 0;
					denominator = 0;
				}
				else
				{
					numerator = (numerator / denominator);
					denominator = 1;
				}
				prettyNumber = string.Format("{0:0.0}", numerator); // round number to 1 dp
			}
		}
		spriteText.Text = prettyNumber;
	}
}
