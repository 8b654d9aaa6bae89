/*
 * Single persistent instance whose rewarded-video calls always return false, so no rewarded video
 * is ever reported ready or shown.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdWrapperRewarded : MonoBehaviour 
{
	private static bool created = false;
	
	void Awake ()
	{
		if (created) {
			Destroy (gameObject);
			return;
		}
		
		DontDestroyOnLoad (this);
		created = true;
	}

	// Use this for initialization
	void Start () 
	{
	}

	public bool ShowRewardedVideo()
	{
		return false;
	}

	public bool IsRewardedVideoReady()
	{
		return false;
	}
}
