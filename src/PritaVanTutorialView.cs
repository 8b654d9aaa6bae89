/*
 * Runs the tutorial on the two boilers of the main controller's pritaVanView by following a
 * tutorial animation. ShowView empties both boilers before the base view shows. Each Update reads
 * the clip's time and starts or ends a scripted drag on each boiler as the frame enters or leaves
 * its windows. While a drag lasts, Update feeds that boiler's progress from a dummy transform.
 * OnGUI draws the four caption labels against the main camera.
 */
using UnityEngine;

[System.Serializable]
public class PritaVanTutorialView : GameTutorialBaseView
{
    public Transform finger1Dummy;
    public Transform finger2Dummy;
    public LabelViewSkinned tutorialPart1Label;
    public LabelViewSkinned tutorialPart2Label;
    public LabelViewSkinned tutorialPart3Label;
    public LabelViewSkinned tutorialPart4Label;
    //
    private bool finger1Draging;
    private bool finger2Draging;

    public void ShowView()
    {
        // Progress is written only while a finger drags, so without this a value left from an
        // earlier run would show until frame 50.
        gameBaseView.mainController.pritaVanView.redBoiler.Tutorial_SetProgressNormalized(0f);
        gameBaseView.mainController.pritaVanView.blueBoiler.Tutorial_SetProgressNormalized(0f);
        base.ShowView();
    }

    public void Update()
    {
        // Time is turned into frames at 30 fps so the drag ranges below match frames in the
        // tutorial clip.
        float frame = tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].time*30f;
        // The red boiler is dragged for frames 50-205 and 285-339; the flags make start and end
        // fire only once each.
        if ((frame >= 50f) && (frame <= 205f) || (frame >= 285f) && (frame < 340f))
        {
            if (!finger1Draging)
            {
                gameBaseView.mainController.pritaVanView.redBoiler.Tutorial_OnDragStart();
                finger1Draging = true;
            }
        }
        // A frame such as 205.5 meets neither this test nor the start test, so the drag state is
        // kept for that frame; from frame 340 on, the red drag stays ended.
        if ((frame >= 206f) && (frame < 285f) || (frame >= 340f))
        {
            if (finger1Draging)
            {
                gameBaseView.mainController.pritaVanView.redBoiler.Tutorial_OnDragEnd();
                finger1Draging = false;
            }
        }
        // The blue boiler is dragged only for frames 64-205.
        if ((frame >= 64f) && (frame <= 205f))
        {
            if (!finger2Draging)
            {
                gameBaseView.mainController.pritaVanView.blueBoiler.Tutorial_OnDragStart();
                finger2Draging = true;
            }
        }
        if ((frame >= 206f))
        {
            if (finger2Draging)
            {
                gameBaseView.mainController.pritaVanView.blueBoiler.Tutorial_OnDragEnd();
                finger2Draging = false;
            }
        }
        // This runs after the start and end checks, so a boiler gets progress on the very frame
        // its drag starts; a dummy x of -0.0042 gives 0.42.
        if (finger1Draging)
        {
            // Progress follows the animated dummy's x position times 100 while its finger is
            // dragging.
            gameBaseView.mainController.pritaVanView.redBoiler.Tutorial_SetProgressNormalized(Mathf.Abs(finger1Dummy.transform.localPosition.x)*100f);
        }
        if (finger2Draging)
        {
            gameBaseView.mainController.pritaVanView.blueBoiler.Tutorial_SetProgressNormalized(Mathf.Abs(finger2Dummy.transform.localPosition.x)*100f);
        }
        base.Update();
    }

    public void OnGUI()
    {
        tutorialPart1Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("DRAG THE EYEBALLS ALONG THE PATH", "DRAG THE EYEBALLS ALONG THE PATH"));
        tutorialPart2Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("REACH THE END AT THE SAME TIME", "REACH THE END AT THE SAME TIME"));
        tutorialPart3Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("TRY NOT TO STRAY FROM THE PATH", "TRY NOT TO STRAY FROM THE PATH"));
        tutorialPart4Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("...AND BECOME TRUE WIZARDS!", "...AND BECOME TRUE WIZARDS!"));
    }
}
