using UnityEngine;

/// <summary>
/// A big balloon that pops when its animation ends; holding it with a finger pauses the animation
/// and so delays the blast.
/// </summary>
public class CC_LargeBalloon : CC_BalloonBase
{
	// Castle crush controller reference.
	private MainController mainController;

	// Balloon renderers.
	private Renderer balloonGlow;
	private Renderer[] gradients;

	// Sound source for timer tick sound.
	public AudioSource timerSoundSource;

	// Running balloon state during tutorial. -1 = no tutorial, 0 = stop, 1 = run.
	private int tutorialHoldState = -1;

	// Internal game object initialization.
	protected override void internalInit()
	{
		// Find MainController in the scene.
		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		balloonGlow = mesh.transform.Find("BigBaloon/BombGlow").gameObject.GetComponent<Renderer>();
		// The size is fixed at 12, so the mesh must hold at most 12 renderers other than BigBaloon
		// and BombGlow, or the loop throws an index error.
		gradients = new Renderer[12];
		int i = 0;
		foreach (Renderer item in mesh.GetComponentsInChildren(typeof(Renderer)))
		{
			if (item.name != "BigBaloon" && item.name != "BombGlow")
			{
				gradients[i] = item;
				++i;
			}
		}
	}

	// Update is called once per frame.
	private void Update()
	{
		// Destroy balloon if life time is up.
		if (mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].normalizedTime >= 1)
		{
			// The animation's normalized time acts as the fuse; it reaches 1 only while its speed
			// is non-zero.
			Destroy();
		}

		// Normal speed
        mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = 1.0f;

		// The timer is paused while the balloon is held.
		if (mainController.castleCrushView.fingerManager.fingersData != null)
		{
	        foreach (FingerData finger in mainController.castleCrushView.fingerManager.fingersData)
			{
				if (finger.attachedGO == this.gameObject)
				{
					mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = 0.0f;
				}
			}
		}

		// Tutorial hold state overrides the speed.
		if (tutorialHoldState != -1)
		{
			mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = tutorialHoldState;
		}
	
		// BlendValue eases toward 1 while held and toward 0 while running, about 5 per second. For
		// example, from 0 at 60 fps it rises to roughly 0.08 on the first held frame.
		float lerp = Mathf.Lerp(gradients[0].material.GetFloat("_BlendValue"), 1 - mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed, Time.deltaTime * 5);
		SharedFunctions.SetAlpha(balloonGlow, lerp);
		foreach (Renderer item in gradients)
		{
			item.material.SetFloat("_BlendValue", lerp);
		}
		// The tick sound fades out as the balloon is held and returns as it runs again.
		timerSoundSource.volume = 1 - lerp;
	}

	// Set tutorial hold state.
	public void SetTutorialHoldState(int iState)
	{
		tutorialHoldState = iState;
	}
}
