/*
 * Holds the allowed variable names in one static set that every filter instance shares. Names are
 * added in bulk, checked one at a time, or copied out. The set must be assigned before any of
 * these members run.
 */
using System;
using System.Collections.Generic;

namespace TelneTro
{
	public partial class TelneTroVariableNameFilter
	{
		private static HashSet<string> m_allowedVariableNames;

		public void  AddVariableNames(List<string> vars)
		{
			try
			{
				foreach(string varName in vars)
				{
					// The set ignores duplicate names.
					m_allowedVariableNames.Add(varName);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		public bool IsInFilter(string varName)
		{
			return m_allowedVariableNames.Contains(varName);
		}

		/// <summary>
		/// Returns a new list, so the caller can change it without touching the filter. The order
		/// of names is not defined.
		/// </summary>
		public static List<string> GetAllActiveVariableNames()
		{
			List<string> ret = new List<string>();

			foreach (string var in m_allowedVariableNames)
			{
				ret.Add(var);
			}

			return ret;
		}
	}
}
