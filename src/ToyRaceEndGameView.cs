/*
 * Supplies the toy race view's GUI camera to the shared two-player end-game view.
 */
using UnityEngine;

[System.Serializable]
public class ToyRaceEndGameView : TwoPlayerGameEndGameView {

    protected override Camera GetGUICamera() {
        
        return gameBaseView.mainController.toyRaceView.guiCamera;
    }
}
