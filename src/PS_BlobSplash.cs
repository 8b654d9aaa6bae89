/*
 * Plays one randomly chosen splash sound when the splash starts.
 */
using System;
using UnityEngine;

public class PS_BlobSplash : CC_ItemSplash
{
	public AudioSource[] splashSoundSource;
	
	void Start()
	{
		splashSoundSource[UnityEngine.Random.Range(0, splashSoundSource.Length)].Play();
	}
}
