/*
 * Chooses the startup scene on Awake: it classifies the build as phone or tablet, logs the choice
 * natively and loads the matching scene by name.
 */
using UnityEngine;

namespace TelneTro
{
	public class SceneSelector : MonoBehaviour {
		void Awake( )
		{
			// This must be called before anything uses BuildInfo.IsPhoneBuild()
			BuildInfo.SetPhoneOrTabletBuild();

			if ( BuildInfo.IsPhoneBuild() )
			{
				SmartGlassController.getInstance().NativeLog("Loading phone scene");
				Application.LoadLevel("TelneTroPhone");
			}
			else
			{
				SmartGlassController.getInstance().NativeLog("Loading tablet scene");
				Application.LoadLevel("TelneTroTablet2");
			}
		}
	}
}
