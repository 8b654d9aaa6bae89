/*
 * A large balloon whose mesh clip counts down to its explosion. The clip pauses while any
 * castle-crush finger holds it, or as the tutorial state dictates. The balloon's blend value and
 * timer volume ease toward the paused or running state. Once the clip passes its end, the
 * inherited Destroy spawns the explosion.
 */
using UnityEngine;

public class LargeBalloon : BalloonBase
{
    private MainController mainController;
    private Renderer baloonModel;
    private Renderer[] gradients;

    public AudioSource timerSoundSource;

	/// <summary>
	/// -1 lets fingers decide; 0 or 1 sets the clip speed directly.
	/// </summary>
	private int tutorialHoldState = -1;

	protected override void internalInit ()
    {
	    //init mainController reference
	    mainController = FindObjectOfType(typeof(MainController)) as MainController;

        //init materials
        baloonModel = mesh.transform.FindChild("BigBaloon").gameObject.GetComponent<Renderer>();
        // Sized for 12 renderers and filled in child order with every renderer except the one
        // named BigBaloon.
        gradients = new Renderer[12];
        int index = 0;
	    foreach (Renderer renderer in mesh.GetComponentsInChildren(typeof(Renderer)))
	    {
		    if (renderer.name != "BigBaloon")
		    {
				gradients[index] = renderer;
				index++;
		    }
	    }
    }

    void Update()
    {
	    //destroy balloon once explode animation was finished
	    if (mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
	    {
	        Destroy();
	    }

	    //process hold balloon until explode logic
	    mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = 1.0f;
	    foreach (FingerData fingerData in mainController.castleCrushView.fingerManager.fingersData)
	    {
		    if (fingerData.attachedGO == gameObject)
		    {
				mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = 0.0f;
		    }
	    }

		//tutorial overrides the hold state
		if (tutorialHoldState != -1)
		{
			mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed = tutorialHoldState;
		}

        //process fading out
        float value = Mathf.Lerp(baloonModel.material.GetFloat("_BlendValue"), 1.0f - mesh.GetComponent<Animation>()[mesh.GetComponent<Animation>().clip.name].speed, Time.deltaTime * 5);
        // Eases toward 1 minus speed: held gives 1 and running gives 0. For example, at deltaTime
        // 0.02 it closes 10% of the remaining gap per frame; the timer volume falls as the value
        // rises.
        baloonModel.material.SetFloat("_BlendValue", value);
        foreach (Renderer gradient in gradients)
        {
            gradient.material.SetFloat("_BlendValue", value);
        }

	    //change volume
	    timerSoundSource.volume = 1.0f - value;
    }

	public void SetTutorialHoldState(int iState) 
	{
		tutorialHoldState = iState;
	}
}
