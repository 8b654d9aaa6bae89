/*
 * Shows two or three mutually exclusive options and tracks the single chosen one, with -1 meaning
 * none. ShowView builds the rows and clears the choice, Update selects the option under a left
 * click, and OnGUI draws the rows. The manager reads the result through IsChecked and
 * GetCheckedOption.
 */
using UnityEngine;
using System;


[Serializable]
public class SurveyRadioButtonView
{
	public Texture2D uncheckedTexture;
	public Texture2D checkedTexture;
	
	public Font optionTextFont;
	private RadioButton[] radioButtons;
	private int checkedButton=-1;

	
	/// <summary>
	/// Also serves as the base of the checkbox rows, which share this layout.
	/// </summary>
	public class RadioButton
	{
		public string optionText;
		public Rect optionTextRect;
		public Rect bulletRect;
		
		public RadioButton(string iOptionText, int iID)
		{
			optionText = iOptionText;
			
			float buttonSize = SharedFunctions.GetScreenSquareSize(0.15f);
			// Row iID starts at 40% of the height plus 15% per row, giving rows at 320, 440 and
			// 560 on an 800-pixel screen. The bullet is at the left and the text to its right.
			optionTextRect = new Rect(Screen.width*0.2f, Screen.height*(0.4f+0.15f*iID), Screen.width*0.7f, buttonSize);
			bulletRect = new Rect(Screen.width*0.05f, Screen.height*(0.4f+0.15f*iID), buttonSize, buttonSize);
		}
	}
	
	/// <summary>
	/// Show option layout for two radio button options
	/// </summary>
	public void ShowView(string iOption1, string iOption2)
	{	
		// Cleared so a choice from the previous question is not carried over.
		checkedButton = -1;
		radioButtons = new RadioButton[2];
		radioButtons[0] = new RadioButton(iOption1,0);
		radioButtons[1] = new RadioButton(iOption2,1);
	}
	
	/// <summary>
	/// Show option layout for three radio button options
	/// </summary>
	public void ShowView(string iOption1, string iOption2, string iOption3)
	{		
		checkedButton = -1;
		radioButtons = new RadioButton[3];
		radioButtons[0] = new RadioButton(iOption1,0);
		radioButtons[1] = new RadioButton(iOption2,1);
		radioButtons[2] = new RadioButton(iOption3,2);
	}

	public void Update()
	{
		if(!Input.GetMouseButtonDown(0))
			return;
		
		Vector3 pos = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		
		for(int i=0; i<radioButtons.Length; ++i)
		{
			if(radioButtons[i].bulletRect.Contains(pos) || radioButtons[i].optionTextRect.Contains(pos))
			{
				// A click outside every row keeps the earlier choice.
				checkedButton=i;
				break;
			}
		}
	}

	public void OnGUI()
	{
		float scale = Screen.width/640.0f;
		
		for(int i=0; i<radioButtons.Length; ++i)
		{
			GUI.DrawTexture(radioButtons[i].bulletRect, (i==checkedButton) ? (checkedTexture) : (uncheckedTexture), ScaleMode.StretchToFill);
			SharedFunctions.Label(radioButtons[i].optionTextRect, radioButtons[i].optionText, scale, Color.black, optionTextFont, TextAnchor.MiddleLeft);
		}
	}

	public bool IsChecked()
	{		
		return (checkedButton>=0);
	}

	
	/// <summary>
	/// Return empty if not checked.
	/// </summary>
	public string GetCheckedOption()
	{
		if(!IsChecked())
			return string.Empty;
		
		return radioButtons[checkedButton].optionText;
	}
}
