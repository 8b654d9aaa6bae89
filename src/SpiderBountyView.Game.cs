/*
 * Logs the exit event with play time rounded to whole seconds.
 */
using UnityEngine;

public partial class SpiderBountyView {
	protected override void onGameQuit() {
		SharedFunctions.LogFlurryEvent("SB_Exit", "Time", (Mathf.RoundToInt(time).ToString()));
	}
}
