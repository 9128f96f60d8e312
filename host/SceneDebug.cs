// The start (the engine host's part): with --debug, the debug scene's objects in the phone and tablet scenes.
using TelneTro;
using UnityEngine;
using static SceneKit;

public static partial class SceneBuilder
{
	public static bool DebugScene;

	// The test buttons UILogic.Start wires when it finds them, a max-level button invoking DebugMaxLevel's
	// method by name as a scene button does, and the bundle readout on the main camera.
	static void BuildDebug(GameObject app)
	{
		GameObject debug = Es(Go("Debug", null), "ButtonTestPlayerClass:B", "ButtonTestLocalizeLoop:B", "ButtonTestEndGame:B",
			"ButtonMaxLevel:B");
		UIBtnChangePanel maxLevel = C<UIBtnChangePanel>(debug, "ButtonMaxLevel");
		maxLevel.scriptWithMethodToInvoke = Add<DebugMaxLevel>(debug);
		maxLevel.methodToInvoke = "SetMaxLevelAndChallenges";
		app.GetComponent<FFBundleManager>().TurnOnDebugHud(new Vector3(0.99f, 0.01f, 0f));
	}
}
