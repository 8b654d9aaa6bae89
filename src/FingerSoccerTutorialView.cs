/*
 * Runs the animated Finger Soccer tutorial. Each frame it reads the playback time of the
 * tutorial's default animation clip, spawns a puck within fixed time windows and pins it to one of
 * two dummy transforms, then defers to the base update.
 */
using UnityEngine;

[System.Serializable]
public class FingerSoccerTutorialView : GameTutorialBaseView
{
	public GameObject tutorialPuckPrefab;
	public Transform tutorialPuck1Dummy;
	public Transform tutorialPuck2Dummy;
	
	GameObject tutorialPuck; // the instance of the prefab that gets generated in Update

	public LabelViewSkinned tutorialPart1Label;
	public LabelViewSkinned tutorialPart2Label;
	public LabelViewSkinned tutorialPart3Label;
	public LabelViewSkinned tutorialPart4Label;
		
	public void Update()
	{
		// The clip time is multiplied by 30 before the window checks. For example, a time of 4.0
		// gives 120, which falls inside the first spawn window of 115 to 130.
		float tutorialTime = tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].time;
		
		// Spawn a tutorial puck
	    if( tutorialPuck == null && tutorialTime * 30 >= 115 && tutorialTime * 30 < 130 )
		{
			tutorialPuck = (GameObject) GameObject.Instantiate(tutorialPuckPrefab);
		}
		
		// Spawn a tutorial puck
	    if( tutorialPuck == null && tutorialTime * 30 >= 220 && tutorialTime * 30 < 230 )
		{
			tutorialPuck = (GameObject) GameObject.Instantiate(tutorialPuckPrefab);
		}
		
		// Both position checks run every frame, so the puck tracks the animated dummies: it sits
		// on the first dummy below 220 and on the second from 220 on.
		if( tutorialPuck != null && tutorialTime * 30 >= 220  )
		{
			tutorialPuck.transform.position =  tutorialPuck2Dummy.transform.position;
		}
		
		if( tutorialPuck != null && tutorialTime * 30 < 220  )
		{
			tutorialPuck.transform.position =  tutorialPuck1Dummy.transform.position;
		}
		
		base.Update();
	}
	
	public void OnGUI()
	{
		tutorialPart1Label.OnGUI( gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("FIND A WORTHY OPPONENT!", "FIND A WORTHY OPPONENT!"));
		tutorialPart2Label.OnGUI( gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("SCORE GOALS INTO OPPOSITE GATES!","SCORE GOALS INTO OPPOSITE GATES!"));
		tutorialPart3Label.OnGUI( gameBaseView.mainCamera, SharedFunctions.GetLocalizedString("PROTECT YOUR GATES!", "PROTECT YOUR GATES!"));
		tutorialPart4Label.OnGUI( gameBaseView.mainCamera,  SharedFunctions.GetLocalizedString("FINGER-BRAWL YOUR WAY TO VICTORY!","FINGER-BRAWL YOUR WAY TO VICTORY!"));		
	}
}
