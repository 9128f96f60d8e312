using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// SpriteText with forced capitals, a typewriter "print-in" reveal (as TextAnimation does) and
	/// a platform base character size. While printing in, Text is the whole target string and the
	/// displayed text grows by one character per step; the whole print takes at most
	/// printInTotalTime seconds.
	/// </summary>
	public class WELRITECSpriteText : SpriteText
	{
		public float printInCharacterDelay = 0.05f;
		public float printInTotalTime = 1.0f;

		private bool m_forceCaps;
		private bool m_printInAnimation;
		private string m_targetPrintInString;
		private int m_printedCharacters;
		private float m_printDelay;
		private float m_lastPrintTime;

		public override string Text
		{
			get { return m_targetPrintInString ?? base.Text; }
			set
			{
				string newText = (m_forceCaps && value != null) ? value.ToUpperInvariant() : value;
				if (m_targetPrintInString != null)
				{
					// Printing in: the reveal goes on with the new string.
					m_targetPrintInString = newText ?? "";
				}
				else
				{
					base.Text = newText;
				}
			}
		}

		public bool ForceCaps
		{
			get { return m_forceCaps; }
			set
			{
				m_forceCaps = value;
				Text = Text;
			}
		}

		public bool PrintInAnimation
		{
			get { return m_printInAnimation; }
			set
			{
				m_printInAnimation = value;
				if (value)
				{
					ResetTargetPrintInString();
				}
				else if (m_targetPrintInString != null)
				{
					base.Text = m_targetPrintInString;
					m_targetPrintInString = null;
				}
			}
		}

		/// <summary>
		/// Takes the current Text as the print-in target and restarts the reveal from no
		/// characters. Does nothing unless PrintInAnimation is on.
		/// </summary>
		public void ResetTargetPrintInString()
		{
			if (!m_printInAnimation)
			{
				return;
			}
			string target = Text;
			m_targetPrintInString = target;
			m_printedCharacters = 0;
			m_printDelay = target.Length > 0 ? Mathf.Min(printInCharacterDelay, printInTotalTime / target.Length) : 0f;
			m_lastPrintTime = Time.time;
			base.Text = "";
		}

		/// <summary>
		/// The platform adjuster's size replaces the inspector size as the text's base size.
		/// </summary>
		public void AdjustInitialCharacterSize(float size)
		{
			SetCharacterSize(size);
		}

		/// <summary>
		/// Subclasses set their final Text first; a print-in text starts printing it again.
		/// </summary>
		protected virtual void OnEnable()
		{
			ResetTargetPrintInString();
		}

		private void Update()
		{
			if (m_targetPrintInString == null || Time.time - m_lastPrintTime < m_printDelay)
			{
				return;
			}
			m_printedCharacters++;
			m_lastPrintTime = Time.time;
			if (m_printedCharacters >= m_targetPrintInString.Length)
			{
				base.Text = m_targetPrintInString;
				m_targetPrintInString = null;
			}
			else
			{
				base.Text = m_targetPrintInString.Substring(0, m_printedCharacters);
			}
		}
	}
}
