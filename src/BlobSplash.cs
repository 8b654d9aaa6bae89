/*
 * Plays one randomly chosen splash sound when the splash starts.
 */
using System;
using UnityEngine;

public class BlobSplash : CC_ItemSplash {
	public AudioSource[] splashSoundSource;
	
	private void Start() {
		splashSoundSource[UnityEngine.Random.Range(0, splashSoundSource.Length)].Play();
	}
}
