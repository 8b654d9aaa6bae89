/*
 * Keeps a wall's damage level as an index into its textures, hiding the mesh once the wall is
 * destroyed. Balloon hits, large-balloon explosions and waves add damage; once the wall is gone,
 * balloon hits and explosions pass on to the parent castle. Every resource that hits the wall goes
 * to the castle, which repairs itself first and then its walls.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
	public Renderer mesh;
	public Texture2D[] states;
    private Castle castle;
    public int currentState;
	
	void Start()
	{
        GetComponent<AudioSource>().enabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
		UpdateStates();
        // The Castle must sit on the wall's direct parent.
        castle = transform.parent.gameObject.GetComponent<Castle>();
	}

	private void UpdateStates()
	{
		if(currentState >= states.Length)
		{
			mesh.enabled = false;
			return;
		}
		
		mesh.enabled = true;
		mesh.material.mainTexture = states[currentState];
	}
	
	private void OnCollisionEnter(Collision collision)
	{
        // The active check plus immediate deactivation stops one balloon counting twice, since
        // Destroy takes effect only at the end of the frame.
        if(collision.collider.gameObject.tag == "Balloon" &&
            collision.collider.gameObject.active)
        {
            Destroy(collision.collider.gameObject);
            collision.collider.gameObject.active = false;
            if(currentState >= states.Length)
            {
                castle.OnBalloon();
                return;
            }
            else
            {
                currentState++;
                if(PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
                {
                    Handheld.Vibrate();
                }
            }
            UpdateStates();
        }
        else if(collision.collider.gameObject.tag == "Resource" && 
            collision.collider.gameObject.active)
        {
            collision.collider.gameObject.active = false;
            Destroy(collision.collider.gameObject);
            castle.OnResource();
        }
	}

	private void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject != null &&
           collider.gameObject.tag == "LargeBalloonExplosion")
        {
            // Clearing the tag stops the same explosion from damaging the castle again; while it
            // damages walls the tag stays, so one explosion can hit several walls.
            if(currentState >= states.Length)
            {
                collider.gameObject.tag = string.Empty;
                castle.OnBalloon();
                return;
            }
            else
            {
                currentState++;
                if(PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
                {
                    Handheld.Vibrate();
                }
            }
            UpdateStates();
        }
    }

    public void OnWave()
    {
        // A wave never takes a destroyed wall's damage on to the castle; Castle.OnWave damages the
        // castle itself.
        if(currentState >= states.Length)
            return;
        currentState++;
        UpdateStates();
    }

    public bool OnResource()
    {
        if(currentState > 0)
        {
            currentState--;
            UpdateStates();
            if(PlayerPrefs.GetInt("OptionsSound", 1) == 1)            
                GetComponent<AudioSource>().Play();
            return true;
        }
        return false;
    }

    //Get how good the defence is (for scoreboard)
    public float GetHealth()
    {
        // With 4 textures, state 1 gives 0.75 and a destroyed wall gives 0.
        return 1f - (float)currentState / states.Length;
    }

    public void Reset()
    {
        currentState = 0;
        UpdateStates();
    }
}
