/*
 * Whenever this object is disabled, restores the arm buttons through ArmDeviceSetup if an instance
 * exists.
 */
using UnityEngine;

namespace TelneTro
{
	public class RestoreArmButtonsOnDisable : MonoBehaviour
	{
		void OnDisable()
		{
			if (ArmDeviceSetup.getInstance() != null)
			{
				ArmDeviceSetup.getInstance().RestoreArmButtons();
			}
		}
	}
}
