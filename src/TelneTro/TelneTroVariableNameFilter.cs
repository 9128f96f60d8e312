using UnityEngine;
using System.Collections.Generic;

namespace TelneTro
{
    public partial class TelneTroVariableNameFilter
    {
    }
}
