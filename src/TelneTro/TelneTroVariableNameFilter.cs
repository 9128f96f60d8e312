using UnityEngine;
using System.Collections.Generic;

namespace TelneTro
{
    public partial class TelneTroVariableNameFilter
    {
        /// <summary>
        /// One set shared by every filter instance; null until assigned.
        /// </summary>
        private static HashSet<string> m_allowedVariableNames;
    }
}
