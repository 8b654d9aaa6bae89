/*
 * Draws the survey frame shown around every question: a full-screen background, a title, a close
 * button, a continue button and a progress bar. Init must run first, since it fixes both button
 * rects from the screen size at that moment and stores the manager that clicks report to. ShowView
 * then sets the title and progress for the current question. Update turns left clicks on the two
 * buttons into HideSurvey or NextQuestion calls on the manager.
 */
using UnityEngine;
using System;

[Serializable]
public class SurveyBackgroundView
{
	public Font titleFont;
	
	//Those Textures are loaded in editor
	public Texture2D backgroundTexture;
	public Texture2D continueButtonTexture;
	public Texture2D closeButtonTexture;
	public Texture2D progressBarBgTexture;
	public Texture2D progressBarFgTexture;

	private Rect closeButtonRect;
	private Rect continueButtonRect;
	
	private string title;
	private float progress;
	
	private SurveyManager surveyManager;
	
	public void Init(SurveyManager iSurveyManager)
	{
		
		surveyManager = iSurveyManager;
		float buttonSize = SharedFunctions.GetScreenSquareSize(0.15f);
		float closeButtonSize = SharedFunctions.GetScreenSquareSize(0.1f);
		
		// The close button sits in the top-right corner and the continue button in the
		// bottom-right corner.
		closeButtonRect = new Rect(Screen.width-closeButtonSize, 0, closeButtonSize, closeButtonSize);
		continueButtonRect = new Rect(Screen.width-buttonSize, Screen.height-buttonSize, buttonSize, buttonSize);
	} 

	public void ShowView(string iTitle, float iProgress)
	{
		title = iTitle;
		progress = iProgress;
	}
	
	public void OnGUI()
	{
		// For example, a screen 1280 pixels wide gives a scale of 2 for the title text.
		float scale = Screen.width/640.0f;

		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), backgroundTexture, ScaleMode.StretchToFill);

		SharedFunctions.Label(new Rect(Screen.width*0.1f, 0, Screen.width*0.8f, Screen.height*0.4f), title, scale, Color.black, titleFont, TextAnchor.MiddleCenter);


		GUI.DrawTexture(continueButtonRect, continueButtonTexture, ScaleMode.StretchToFill);
		GUI.DrawTexture(closeButtonRect, closeButtonTexture, ScaleMode.StretchToFill);

		// The bar runs from 5% of the width to just left of the continue button, at the button's
		// height. The foreground width is that span times progress, so a progress of 0.5 fills
		// half of it.
		GUI.DrawTexture(new Rect(Screen.width*0.05f, Screen.height-continueButtonRect.height, Screen.width*0.9f-continueButtonRect.width, continueButtonRect.height), progressBarBgTexture, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(Screen.width*0.05f, Screen.height-continueButtonRect.height, (Screen.width*0.9f-continueButtonRect.width)*progress, continueButtonRect.height), progressBarFgTexture, ScaleMode.StretchToFill);
	}
	
	public void Update()
	{
		// Input.mousePosition counts y from the bottom while GUI rects count from the top, so y is
		// flipped before the hit tests.
		Vector3 pos = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		if(Input.GetMouseButtonDown(0) && closeButtonRect.Contains(pos))
		{
			surveyManager.HideSurvey();
		}
		
		if(Input.GetMouseButtonDown(0) && continueButtonRect.Contains(pos))
		{
			surveyManager.NextQuestion();
		}
	}
}
