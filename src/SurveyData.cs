/*
 * Holds one survey's questions and the index of the question being shown. Load fetches the survey
 * from the server by its ID and parses it, and only a complete parse sets the ready flag that the
 * manager checks before using the survey. After that, GetActiveQuestion, GetProgress,
 * IsLastQuestion and NextQuestion walk the questions from first to last without going back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SurveyData
{
	private SurveyQuestion[] surveyQuestions;
	public class SurveyQuestion
	{
	    public string title;
	    public string type;
	    public string answer1=string.Empty;
	    public string answer2=string.Empty;
	    public string answer3=string.Empty;

		/// <summary>
		/// Counts the non-empty answer fields, so a question with two filled answers and an empty
		/// third gives 2.
		/// </summary>
		public int GetNumberOfAnswers()
		{
			int num = 0;
			if(answer1!=null && answer1.Length>0)
				++num;
			if(answer2!=null && answer2.Length>0)
				++num;
			if(answer3!=null && answer3.Length>0)
				++num;
			return num;
		}
	}
	
	private bool isReady;
	private int currentQuestion;
	public string surveyID=string.Empty;
	
	public SurveyData(string iSurveyID)
	{
		surveyID = iSurveyID;
	}
	
	public IEnumerator Load(MonoBehaviour iMono)
	{
		surveyQuestions = null;
		string getSurveyURL = SurveyManager.kServerURL + "surveyGetSurvey.php?SurveyID=" + surveyID;
		
		WWW request = new WWW(getSurveyURL);
		yield return request;
		if (request.error != null)
		{
    		Debug.LogError("Request:"+request.url+" Encountered an error:"+request.error);
			// A survey that could not be fetched never reports ready.
			yield break;
		} 
		else 
		{
			// The body is question records separated by ';'. Empty records, such as the one after
			// a trailing ';', are skipped in both the count and the parse.
			string[] answer = request.text.Split(";"[0]);
			
			int newQuestionCount = 0;
			foreach(string ansr in answer)
			{
				if(ansr.Length>0)
					++newQuestionCount;
			}
			
			if(newQuestionCount<=0)
				yield break;
			
			surveyQuestions = new SurveyQuestion[newQuestionCount];
			
			newQuestionCount=0;
			
			for(int i=0; i<answer.Length; ++i)
			{
				if(answer[i].Length>0)
				{
					surveyQuestions[newQuestionCount] = new SurveyQuestion();
					// Each record needs at least five '|' fields: title, type, then up to three
					// answers. For example, "Q|RadioButton|Yes|No|" leaves answer3 empty.
					string[] surveyQuestionAnswer = answer[i].Split("|"[0]);
					
					// Too few fields, or an empty title or type, stops the load here with isReady
					// still false, so the survey is never used.
					if(surveyQuestionAnswer.Length<5)
					{
						yield break;
					}
					
					if(surveyQuestionAnswer[0]!=null && surveyQuestionAnswer[0].Length>0)
						surveyQuestions[newQuestionCount].title = surveyQuestionAnswer[0];
					else
					{
						yield break;
					}
					
					if(surveyQuestionAnswer[1]!=null && surveyQuestionAnswer[1].Length>0)
						surveyQuestions[newQuestionCount].type = surveyQuestionAnswer[1];
					else
					{
						yield break;
					}
					
					if(surveyQuestionAnswer[2]!=null && surveyQuestionAnswer[2].Length>0)
						surveyQuestions[newQuestionCount].answer1 = surveyQuestionAnswer[2];
					
					if(surveyQuestionAnswer[3]!=null && surveyQuestionAnswer[3].Length>0)
						surveyQuestions[newQuestionCount].answer2 = surveyQuestionAnswer[3];

					if(surveyQuestionAnswer[4]!=null && surveyQuestionAnswer[4].Length>0)
						surveyQuestions[newQuestionCount].answer3 = surveyQuestionAnswer[4];
					
					++newQuestionCount;
				}
			}
		}
		
		isReady = true;
		

	}
	
	public bool IsReady()
	{
		return isReady;
	}
	
	public SurveyQuestion GetActiveQuestion()
	{
		return surveyQuestions[currentQuestion];
	}

	public string GetQuestionID()
	{
		// The index is zero-based, so the first question's ID is "0".
		return currentQuestion.ToString();
	}
	
	public float GetProgress()
	{
		// With 4 questions, the first shows 0.25 and the last 1.0; Min keeps the value at most 1.
		return Mathf.Min((currentQuestion+1.0f)/surveyQuestions.Length, 1.0f);
	}
	
	public bool IsLastQuestion()
	{
		return (currentQuestion+1>=surveyQuestions.Length);
	}
	
	/// <summary>
	/// Go to next survey. IsLastQuestion() can be used to check it is the last question or not.
	/// </summary>
	public void NextQuestion()
	{
		// Stays on the last question instead of running past the end.
		if(currentQuestion+1<surveyQuestions.Length)
		{
			++currentQuestion;
		}
	}
}
