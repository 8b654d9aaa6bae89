/*
 * Supplies the Castle Crush end-game camera, which CastleCrushView enables on EndGame, for drawing
 * this end-game view's GUI.
 */
using UnityEngine;

[System.Serializable]
public class CastleCrushEndGameView : TwoPlayerGameEndGameView
{
	// Return GUI camera.
	protected override Camera GetGUICamera()
	{
		return gameBaseView.mainController.castleCrushView.endGameCamera.GetComponent<Camera>();
	}
}
