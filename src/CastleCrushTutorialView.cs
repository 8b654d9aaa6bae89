using UnityEngine;

[System.Serializable]
public class CastleCrushTutorialView : GameTutorialBaseView
{
	// Balloon prefab used during tutorial.
	public GameObject balloonPrefab;

	// Showel prefab used during tutorial.
	public GameObject showelPrefab;

	// Big balloon prefab used during tutorial.
	public GameObject bigBalloonPrefab;

	// Balloon dummy from which balloon will be moved.
	public Transform balloonDummy;

	// Showel dummy from which showel will be moved.
	public Transform showelDummy;

	// Big balloon dummy from which big balloon will be moved.
	public Transform bigBalloonDummy;

	// Active balloon object.
	private GameObject activeBalloon;

	// Tutorial part 1 label.
	public LabelViewSkinned tutorialPart1Label;

	// Tutorial part 2 label.
	public LabelViewSkinned tutorialPart2Label;

	// Tutorial part 3 label.
	public LabelViewSkinned tutorialPart3Label;

	// Tutorial part 4 label.
	public LabelViewSkinned tutorialPart4Label;
	
	// Game tutorial code.
	public void Update()
	{
		// Get tutorial animation time.
		float tutorialTime = tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].time;

		// Create tutorial objects in "Tutorial" animation.
		if (activeBalloon == null && tutorialTime * 30 >= 145 && tutorialTime * 30 < 155)
		{
			// Frames are counted at 30 per second, so frames 145 to 155 are about 4.8 to 5.2 s.
			// The ten-frame window lets the spawn happen even if a frame is skipped.
			activeBalloon = (GameObject)GameObject.Instantiate(balloonPrefab);
		}
		// The shovel can spawn only after the first balloon object has gone, since activeBalloon
		// must be null here.
		if (activeBalloon == null && tutorialTime * 30 >= 270 && tutorialTime * 30 < 280)
		{
			activeBalloon = (GameObject)GameObject.Instantiate(showelPrefab);
		}
		if (activeBalloon == null && tutorialTime * 30 >= 382 && tutorialTime * 30 < 392)
		{
			activeBalloon = (GameObject)GameObject.Instantiate(bigBalloonPrefab);
		}

		// Move tutorial objects to their spawn location.
		if (activeBalloon != null && tutorialTime * 30 < 270)
		{
			activeBalloon.transform.position = balloonDummy.transform.position;
		}
		// At exactly frame 270, and from 380 to 382, no position branch applies and the object is
		// left where it is.
		if (activeBalloon != null && tutorialTime * 30 > 270 && tutorialTime * 30 < 380)
		{
			activeBalloon.transform.position = showelDummy.transform.position;
		}
		if (activeBalloon != null && tutorialTime * 30 > 382)
		{
			activeBalloon.transform.position = bigBalloonDummy.transform.position;
		}

		// Hold action.
		if (activeBalloon != null && tutorialTime * 30 >= 412 && tutorialTime * 30 < 460)
		{
			// The hold state switches between paused (0) and running (1) at frames 412, 460, 500
			// and 525 to show the effect of holding the balloon.
			activeBalloon.GetComponentInChildren<CC_LargeBalloon>().SetTutorialHoldState(0);
		}
		if (activeBalloon != null && tutorialTime * 30 >= 460 && tutorialTime * 30 < 500)
		{
			activeBalloon.GetComponentInChildren<CC_LargeBalloon>().SetTutorialHoldState(1);
		}
		if (activeBalloon != null && tutorialTime * 30 >= 500 && tutorialTime * 30 < 525)
		{
			activeBalloon.GetComponentInChildren<CC_LargeBalloon>().SetTutorialHoldState(0);
		}
		if (activeBalloon != null && tutorialTime * 30 >= 525)
		{
			activeBalloon.GetComponentInChildren<CC_LargeBalloon>().SetTutorialHoldState(1);
		}

		// The base update runs after the tutorial objects have been placed for this frame.
		base.Update();
	}

	// Draw tutorial labels.
	public void OnGUI()
	{
		// Each key is also its fallback text, so the English text is shown when no translation
		// exists.
		tutorialPart1Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("FIND A WORTHY OPPONENT!", "FIND A WORTHY OPPONENT!"));
		tutorialPart2Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("DESTROY OPPOSING CASTLE WITH BALLOONS", "DESTROY OPPOSING CASTLE WITH BALLOONS"));
		tutorialPart3Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("REPAIR YOUR OWN CASTLE WITH SHOWELS", "REPAIR YOUR OWN CASTLE WITH SHOWELS"));
		tutorialPart4Label.OnGUI(gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("HOLD BIG BALLOON TO DELAY EXPLOSION!", "HOLD BIG BALLOON TO DELAY EXPLOSION!"));
	}
}
