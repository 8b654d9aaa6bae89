/*
 * Shows a free-text answer field; ShowView clears and places it, and OnGUI edits it.
 */
using UnityEngine;
using System;

[Serializable]
public class SurveyInputBoxView
{
	public Font answerFont;
	private Rect answerRect;
	private string answer = string.Empty;
	
	public void ShowView()
	{		
		answer=string.Empty;
		answerRect = new Rect(Screen.width*0.1f, Screen.height*(0.4f), Screen.width*0.8f, Screen.height*(0.45f));
	}
	
	public void OnGUI()
	{
		// The font is restored after drawing so other text fields keep theirs.
		Font oldFont = GUI.skin.textField.font;
		GUI.skin.textField.font = answerFont;
		answer = GUI.TextField(answerRect, answer);
		GUI.skin.textField.font = oldFont;
	}

	public string GetAnswer()
	{		
		return answer;
	}
}
