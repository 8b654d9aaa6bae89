/*
 * Plays the countdown intro. ShowView restarts the model animation, particles and sound, and
 * Update keeps the particles on particlesDummy until the animation ends, then hides the model and
 * enters InGame.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameIntroBaseView : GameStateBaseView
{
	public GameObject model;
	public Color modelColor;
	public AudioSource countdownSoundSource;
	public GameObject particlesDummy;
	public ParticleSystem[] particles;
	
	public void Init (GameBaseView iGameBaseView)
	{
		base.Init (iGameBaseView);
		// Setting material.color gives each child renderer its own material instance, tinted with
		// modelColor.
		foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>()) {
			renderer.material.color = modelColor;
		}
	}

	public void ShowView()
	{
		model.SetActive(true);
		
		// Calling Stop before Play makes the clip restart from its beginning each time the view is
		// shown.
		model.GetComponent<Animation>().Stop();
		model.GetComponent<Animation>().Play();
		
		foreach (ParticleSystem particle in particles)
		{
			if (particlesDummy != null)
			{
				particle.transform.position = particlesDummy.transform.position;
			}
			particle.Play();
		}
		
		if (countdownSoundSource != null)
		{
			countdownSoundSource.Play();
		}
	}
	
	public void HideView()
	{
		model.SetActive(false);
		
		if (countdownSoundSource != null)
		{
			countdownSoundSource.Stop();
		}
	}
	
	public void Update()
	{
		if (particlesDummy != null)
		{
			foreach (ParticleSystem particle in particles)
			{
				particle.transform.position = particlesDummy.transform.position;
			}
		}
		
		if (model.GetComponent<Animation>()[model.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
		{
			model.SetActive(false);
			gameBaseView.EnterState(GameBaseView.State.InGame);
		}
	}
}
