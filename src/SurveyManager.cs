/*
 * Runs the survey flow as a single persistent object. On its first Awake it fetches the game's
 * survey list, loads each enabled survey in turn, and marks itself ready; ShowSurvey then picks
 * the first enabled, loaded survey. Each frame, Update and OnGUI pass input and drawing to the
 * background view and to the view matching the current question's type string. NextQuestion logs
 * the answer to analytics, then either advances or finishes. Finishing stores a per-survey flag in
 * PlayerPrefs so that survey is skipped from then on, and calls the optional completion callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SurveyManager : MonoBehaviour
{
	public const string kServerURL = @"http://survey-host.example/survey/";
	private bool isReady;
	private SurveyData[] survey;
	private SurveyData activeSurvey;
	
	//Set it in editor
	public string gameName;
	private Rect nextButtonRect;
	private Rect backButtonRect;
	
	public SurveyRadioButtonView radioButtonView;
	public SurveyCheckBoxView checkBoxView;
	public SurveyInputBoxView inputBoxView;
	public SurveyBackgroundView backgroundView;
	public SurveyCompletedCallBack surveyCompletedCallBack;
	public delegate void SurveyCompletedCallBack();


	/// <summary>
	/// This is static, so it survives scene loads and lets only the first instance stay alive.
	/// </summary>
	static private bool created = false;
    void Awake() 
	{
		if (!created)
		{
			// this is the first instance - make it persist
			DontDestroyOnLoad(this);
			created = true;

			// The background rects and the link to this manager must exist before any question is
			// shown.
			backgroundView.Init(this);
			StartCoroutine(Init());
		} else {
			// this must be a duplicate from a scene reload - DESTROY!
			Destroy(gameObject);
		}
	}

	IEnumerator Init() 
	{
		if(!isReady)
		{
			
			yield return StartCoroutine(LoadSurveys());
			// This is set even when the list request fails. IsReady also needs a non-empty survey
			// array, so a failed load still reports not ready.
			isReady = true;
		}
		
	}

	private IEnumerator LoadSurveys()
	{
		survey = null;
		
		string getSurveyListURL = kServerURL+"surveyGetSurveyList.php?GameName="+gameName;
		
		WWW surveyListRequest = new WWW(getSurveyListURL);
		yield return surveyListRequest;
		if (surveyListRequest.error != null)
		{
    		Debug.LogError("Request:"+surveyListRequest.url+" Encountered an error:"+surveyListRequest.error);
		} 
		else 
		{
			// A body of exactly "-1" means there are no surveys, and survey stays null.
			if(surveyListRequest.text=="-1")
			    yield break;
			
			// The IDs are comma-separated. Empty entries and IDs already completed on this device
			// are skipped, and the first pass only counts them to size the array.
			string[] answer = surveyListRequest.text.Split(","[0]);
			
			int newSurveyCount = 0;
			for(int i=0; i<answer.Length; ++i)
			{
				if(answer[i].Length>0 && IsSurveyEnabled(answer[i]))
					++newSurveyCount;
			}
			
			if(newSurveyCount<=0)
				yield break;
			
			survey = new SurveyData[newSurveyCount];
			
			newSurveyCount=0;
			
			for(int i=0; i<answer.Length; ++i)
			{
				if(answer[i].Length>0 && IsSurveyEnabled(answer[i]))
				{
					survey[newSurveyCount] =new SurveyData(answer[i]);
					// Surveys load one after another. One that fails to parse stays in the array
					// but is never ready.
					yield return StartCoroutine(survey[newSurveyCount].Load(this));
					++newSurveyCount;
				}
			}
		}
	}

	public bool IsReady()
	{
		if(!isReady || survey==null || survey.Length<1)
			return false;
		
		foreach(SurveyData sd in survey)
		{
			if(sd.IsReady() && IsSurveyEnabled(sd.surveyID))
			{
				return true;
			}
		}
		
		return false;
	}

	private static bool IsSurveyEnabled(string iSurveyID)
	{
		// A missing key defaults to 1, so every survey is enabled until SurveyCompleted stores 0.
		bool isEnabled = PlayerPrefs.GetInt("SurveyEnabled_"+iSurveyID.ToString(), 1)==0 ? false : true;
		return isEnabled;
	}

	public void ShowSurvey()
	{
		if(!IsReady())
			return;
		
		foreach(SurveyData sd in survey)
		{
			if(IsSurveyEnabled(sd.surveyID)  && sd.IsReady())
			{
				activeSurvey = sd;
				OnShowQuestion();
				return;
			}
		}
	}

	public bool IsShown()
	{
		return !(activeSurvey==null);
	}

	private void OnGUI()
	{
		if(!IsReady() || !IsShown())
		{
			return;
		}
		
		backgroundView.OnGUI();
		if(activeSurvey.GetActiveQuestion().type=="RadioButton")
		{
			radioButtonView.OnGUI();
		}
		if(activeSurvey.GetActiveQuestion().type=="Checkbox")
		{
			checkBoxView.OnGUI();
		}
		if(activeSurvey.GetActiveQuestion().type=="InputBox")
		{
			inputBoxView.OnGUI();
		}
	}

	public void HideSurvey()
	{
		activeSurvey = null;
	}

	/// <summary>
	/// Check answer and go to next question or finish survey.
	/// </summary>
	public void NextQuestion()
	{
		SurveyData.SurveyQuestion q = activeSurvey.GetActiveQuestion();
		bool isAnswered = false;
		
		if(q.type=="RadioButton" && radioButtonView.IsChecked())
		{
			LogAnswer(activeSurvey.surveyID, activeSurvey.GetQuestionID(), radioButtonView.GetCheckedOption());
			
			// The title match is exact, so a gender question worded differently is logged only as
			// an answer. "Male" maps to "m" and every other option maps to "f".
			if(q.title=="Your Gender?")
			{
				LogGender(radioButtonView.GetCheckedOption()=="Male" ? "m":"f");
			}
			isAnswered = true;
		}			
		if(q.type=="Checkbox")
		{
			// A checkbox question counts as answered even with nothing ticked. Only ticked options
			// are logged, one event each.
			string[] options = checkBoxView.GetCheckedOptions();
			if(options!=null)
			{
				foreach(string s in options)
				{
					LogAnswer(activeSurvey.surveyID, activeSurvey.GetQuestionID(), s);
				}
			}
			
			isAnswered = true;
		}
		
		if(q.type=="InputBox" && inputBoxView.GetAnswer().Length>0)
		{
			LogAnswer(activeSurvey.surveyID, activeSurvey.GetQuestionID(), inputBoxView.GetAnswer());
			if(q.title=="Your Age?")
			{
				LogAge(inputBoxView.GetAnswer());
			}
			isAnswered = true;
		}

		// An unanswered question leaves the view as it is.
		if(!isAnswered)
			return;

		if(activeSurvey.IsLastQuestion())
		{
			SurveyCompleted();
		}
		else
		{
			activeSurvey.NextQuestion();
			OnShowQuestion();
		}
	}

	private void OnShowQuestion()
	{		
		switch(activeSurvey.GetActiveQuestion().type)
		{
			case "RadioButton":
			// The layout is picked by the number of non-empty answer fields; only two or three
			// options are handled.
			if(activeSurvey.GetActiveQuestion().GetNumberOfAnswers()==2)
				radioButtonView.ShowView(activeSurvey.GetActiveQuestion().answer1, activeSurvey.GetActiveQuestion().answer2);
			if(activeSurvey.GetActiveQuestion().GetNumberOfAnswers()==3)
				radioButtonView.ShowView(activeSurvey.GetActiveQuestion().answer1, activeSurvey.GetActiveQuestion().answer2, activeSurvey.GetActiveQuestion().answer3);
			break;
			
			case "Checkbox":
			if(activeSurvey.GetActiveQuestion().GetNumberOfAnswers()==3)
				checkBoxView.ShowView(activeSurvey.GetActiveQuestion().answer1, activeSurvey.GetActiveQuestion().answer2, activeSurvey.GetActiveQuestion().answer3);
			if(activeSurvey.GetActiveQuestion().GetNumberOfAnswers()==2)
				checkBoxView.ShowView(activeSurvey.GetActiveQuestion().answer1, activeSurvey.GetActiveQuestion().answer2);
			break;
			
			case "InputBox":
			inputBoxView.ShowView();
			break;
		}
		
		backgroundView.ShowView(activeSurvey.GetActiveQuestion().title, activeSurvey.GetProgress());
	}

	void Update()
	{
		if(!IsReady() || !IsShown())
			return;
		
		backgroundView.Update();
		
		if(IsReady() && IsShown() && activeSurvey.GetActiveQuestion().type=="RadioButton")
		{
			radioButtonView.Update();
		}

		if(IsReady() && IsShown() && activeSurvey.GetActiveQuestion().type=="Checkbox")
		{
			checkBoxView.Update();
		}
	}

	private static void LogGender(string iGender)
	{
		FlurryAndroid.setGender(iGender);
		Debug.Log("Log gender:"+iGender);
	}

	private static void LogAge(string iAge)
	{
		int age = 0;
		if(!Int32.TryParse(iAge, out age))//Can not parse answer to int
			return;
		
		// Ages from 3 to 90 inclusive are passed on; other values and non-numbers are dropped.
		if(age<3 || age>90)//Age period invalid!
			return;

		FlurryAndroid.setAge(age);
		Debug.Log("Log age:"+iAge);
	}

	private static void LogAnswer(string iSurveyID, string iQuestionNumber, string iAnswer)
	{
		Dictionary<String, String> parameters = new Dictionary<String, String>();
		parameters.Add("Answer", iAnswer);
		
		// For example, survey "7" at question index 2 gives "SurveyQuestion_7_2", with the chosen
		// text under "Answer".
		string surveyEventName = "SurveyQuestion_"+iSurveyID+"_"+iQuestionNumber;
		FlurryAndroid.logEvent(surveyEventName, parameters);
		
		Debug.Log("Log Flurry event:"+surveyEventName+" ansewr:"+iAnswer);
	}

	private void SurveyCompleted()
	{
		// Written before hiding, so IsSurveyEnabled keeps this survey disabled on later runs.
		PlayerPrefs.SetInt("SurveyEnabled_"+activeSurvey.surveyID, 0);
		HideSurvey();
		
		if(surveyCompletedCallBack!=null)
		{
			surveyCompletedCallBack();
		}
	}
}
