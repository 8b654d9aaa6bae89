/*
 * Shows a one-time age question that hides itself when a saved answer exists, when either answer
 * is given, or after ten seconds. An answer saves a PlayerPrefs flag and sets the ad
 * child-directed mode, while a timeout saves nothing.
 */
using UnityEngine;

public class AgeGating : MonoBehaviour 
{
	public RectTransform progressBar;
	public AudioSource answerSoundSource;
	
	private const float kMaxTime = 10.0f;
	private float timeLeft = kMaxTime;
	
	public static bool IsAgeProvided()
	{
		return PlayerPrefs.GetInt("AgeGating_AgeProvided", 0) == 1;
	}

	void Awake()
	{
		timeLeft = kMaxTime;

		if (IsAgeProvided())
			gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		timeLeft -= Time.deltaTime;
		
		// Width falls linearly from 2280 to 0, so with 5 s left it is 1140.
		progressBar.sizeDelta = new Vector2 (2280 * timeLeft / kMaxTime, 300);
		
		if (timeLeft <= 0)
			gameObject.SetActive(false);
	}
	
	public void OnAnswerOld()
	{
		PlayerPrefs.SetInt("AgeGating_AgeProvided", 1);
		AdWrapper.SetIsChildDirected(false);
		
		answerSoundSource.Play();
		
		gameObject.SetActive(false);
	}
	
	public void OnAnswerYoung()
	{
		PlayerPrefs.SetInt("AgeGating_AgeProvided", 1);
		AdWrapper.SetIsChildDirected(true);
		
		answerSoundSource.Play();
		
		gameObject.SetActive(false);
	}
}
