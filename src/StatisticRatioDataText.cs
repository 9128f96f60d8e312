using WELRITEC;
using TelneTro;
using UnityEngine;

/// <summary>
/// Shows numerator divided by denominator, to one decimal place.
/// </summary>
public class StatisticRatioDataText : StatisticViewText
{
	public string m_RatioNumerator = null;
	public string m_RatioDenominator = null;
	
	public override void UpdateText()
	{
		string part1 = GetStringStatValueFromKey(m_RatioNumerator);
		string part2 = GetStringStatValueFromKey(m_RatioDenominator);
		string prettyNumber = string.Empty;
		// A missing or empty stat, or one that fails to parse, leaves the text empty.
		if (part1 != null && part2 != null && part1.Length > 0 && part2.Length > 0)
		{
			float number1 	= 0;
			float number2 	= 0;
			bool isPart1 = WELRITECConvert.StringToFloat(part1, out number1, true);
			bool isPart2 = WELRITECConvert.StringToFloat(part2, out number2, true);
			
			if (isPart1 && isPart2)
			{
				// A zero denominator shows 0.0 instead of dividing. For example, 7 over 2 shows
				// 3.5.
				if (number2 == 0)
				{
					number1 = 0;
					number2 = 0;
				}
				else
				{
					number1 = (number1 / number2);
					number2 = 1;
				}
				prettyNumber = string.Format("{0:0.0}", number1); // round number to 1 dp
			}
		}
		spriteText.Text = prettyNumber;
	}
}
