/*
 * Drives the two boilers from animated finger dummies during the tutorial. OnDragStart and
 * OnDragEnd, keyed by "Finger1" for red and "Finger2" for blue, start or stop a drag and reset
 * progress to 0. While a drag is active, Update sets that boiler's progress from its dummy's
 * horizontal offset.
 */
using UnityEngine;

public class TutorialAnimation_BoilMe : MonoBehaviour
{
    private MainController_BoilMe   mainController;
    public  GameObject              finger1Dummy;
    public  GameObject              finger2Dummy;
    private bool                    isDragEnabled1;
    private bool                    isDragEnabled2;
    /// <summary>
    /// Root of the boiler whose drag started last; Update moves only that boiler, so if both drags
    /// overlap only the later one advances.
    /// </summary>
    private GameObject              path;
    
	// Use this for initialization
	void Start () 
    {
        mainController = FindObjectOfType(typeof(MainController_BoilMe)) as MainController_BoilMe;
	}

    void EnableTutorial()
    {
        mainController.redBoiler.EnableTutorial();
        mainController.blueBoiler.EnableTutorial();
    }

    public void OnDragStart(string iFingerName)
    {
        if(iFingerName == "Finger1")
        {
            path = mainController.redBoiler.root;
            mainController.redBoiler.Tutorial_OnDragStart();
            mainController.redBoiler.Tutorial_SetProgressNormalized(0);
            isDragEnabled1 = true;
        }

        if(iFingerName == "Finger2")
        {
            isDragEnabled2 = true;
            path = mainController.blueBoiler.root;
            mainController.blueBoiler.Tutorial_OnDragStart();
            mainController.blueBoiler.Tutorial_SetProgressNormalized(0);
        }
    }

    public void OnDragEnd(string iFingerName)
    {
        if(iFingerName == "Finger1")
        {
            mainController.redBoiler.Tutorial_OnDragEnd();
            isDragEnabled1 = false;
        }

        if(iFingerName == "Finger2")
        {
            isDragEnabled2 = false;
            mainController.blueBoiler.Tutorial_OnDragEnd();
        }
    }

	void Update () 
    {

        if(isDragEnabled1 && path == mainController.redBoiler.root)
            mainController.redBoiler.Tutorial_SetProgressNormalized(Mathf.Abs(finger1Dummy.transform.localPosition.x) * 100);
        if(isDragEnabled2 && path == mainController.blueBoiler.root)
            mainController.blueBoiler.Tutorial_SetProgressNormalized(Mathf.Abs(finger2Dummy.transform.localPosition.x) * 100);
    }
}
