using UnityEngine;

public class LargeBalloonExplosion : MonoBehaviour
{
	void Start () 
    {
        audio.enabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
	}
	
	void Update () {
	    // Removes the object once its particle system has finished.
	    if(!particleSystem.IsAlive())
            Destroy(gameObject);
	}
}
