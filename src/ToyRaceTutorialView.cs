/*
 * Tutorial screen for the toy race: it draws two instruction labels and exposes the tutorial
 * clip's clock, which TR_ToyCar reads to time its scripted finger.
 */
using UnityEngine;

[System.Serializable]
public class ToyRaceTutorialView : GameTutorialBaseView {

    public LabelViewSkinned tutorialPart1Label;
    public LabelViewSkinned tutorialPart2Label;

    public void Update() {
    
        // When the clip's normalized time reaches 1, the toy race track is reset before the base
        // update runs.
        if(tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].normalizedTime >= 1) {

            gameBaseView.mainController.toyRaceView.ResetTrack();
        }
        
        base.Update();
    }

    public void OnGUI() {

        tutorialPart1Label.OnGUI(gameBaseView.mainController.toyRaceView.mainCamera, SharedFunctions.GetLocalizedString("DRAG THE CIRCLE TO DRIVE YOUR CAR", "DRAG THE CIRCLE TO DRIVE YOUR CAR"));
        tutorialPart2Label.OnGUI(gameBaseView.mainController.toyRaceView.mainCamera, SharedFunctions.GetLocalizedString("COLLECT 100 COINS TO WIN", "COLLECT 100 COINS TO WIN"));

    }
    
    public float GetAnimationTime() {
    
        // Returns the clip time in seconds, not its normalized time.
        return tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].time;
    }
}
