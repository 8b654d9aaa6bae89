/*
 * Shows two or three checkbox options below the title and tracks which are ticked; any number may
 * be ticked at once. ShowView builds fresh, unticked buttons, Update toggles one per left click,
 * and OnGUI draws them. GetCheckedOptions gives the manager the ticked option texts in display
 * order.
 */
using UnityEngine;
using System;

[Serializable]
public class SurveyCheckBoxView
{
	public Texture2D uncheckedTexture;
	public Texture2D checkedTexture;
	
	public Font optionTextFont;
	private CheckButton[] checkButtons;
	
	/// <summary>
	/// Reuses the radio button's row layout and adds a ticked flag for each option.
	/// </summary>
	class CheckButton: SurveyRadioButtonView.RadioButton
	{
		public bool isChecked;
		
		public CheckButton(string iOptionText, int iID) : base(iOptionText, iID)
		{ }
	}
	

	/// <summary>
	/// Show option layout for two checkbox options
	/// </summary>
	public void ShowView(string iOption1, string iOption2)
	{	
		checkButtons = new CheckButton[2];
		checkButtons[0] = new CheckButton(iOption1,0);
		checkButtons[1] = new CheckButton(iOption2,1);
	}
	
	/// <summary>
	/// Show option layout for three checkbox options
	/// </summary>
	public void ShowView(string iOption1, string iOption2, string iOption3)
	{		
		checkButtons = new CheckButton[3];
		checkButtons[0] = new CheckButton(iOption1,0);
		checkButtons[1] = new CheckButton(iOption2,1);
		checkButtons[2] = new CheckButton(iOption3,2);
	}
	

	public void Update()
	{
		// There is nothing to hit-test before ShowView has built the buttons.
		if(!Input.GetMouseButtonDown(0) || checkButtons==null)
			return;
		
		Vector3 pos = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		for(int i=0; i<checkButtons.Length; ++i)
		{
			// Clicking either the box or its text toggles that option. The loop stops at the first
			// hit, so one click flips only one option.
			if(checkButtons[i].bulletRect.Contains(pos) || checkButtons[i].optionTextRect.Contains(pos))
			{
				checkButtons[i].isChecked = !checkButtons[i].isChecked;
				break;
			}
		}
	}
	
	
	public void OnGUI()
	{
		float scale = Screen.width/640.0f;
		
		if(checkButtons==null)
			return;
		
		for(int i=0; i<checkButtons.Length; ++i)
		{
			GUI.DrawTexture(checkButtons[i].bulletRect, checkButtons[i].isChecked ? checkedTexture : uncheckedTexture, ScaleMode.StretchToFill);
			SharedFunctions.Label(checkButtons[i].optionTextRect, checkButtons[i].optionText, scale, Color.black, optionTextFont, TextAnchor.MiddleLeft);
		}
	}

	/// <summary>
	/// Return null if not answered
	/// </summary>
	public string[] GetCheckedOptions()
	{		
		int numOfChecked = 0;
		for(int i=0; i<checkButtons.Length; ++i)
		{
			if(checkButtons[i].isChecked)
				++numOfChecked;
		}
		
		if(numOfChecked<=0)
			return null;
		
		// The second pass fills the exactly sized array; for example, options 0 and 2 ticked give
		// {text0, text2}.
		string[] answers = new string[numOfChecked];
		
		numOfChecked = 0;
		for(int i=0; i<checkButtons.Length; ++i)
		{
			if(checkButtons[i].isChecked)
			{
				answers[numOfChecked] = checkButtons[i].optionText;
				++numOfChecked;
			}
		}
		
		return answers;
	}
}
