/// <summary>
/// Counts goals as soccer balls hit the gate, lights one lamp per goal, and destroys each scoring
/// ball. Once every lamp is lit, Update plays the win sound, tells the main controller which side
/// won based on this object's name, and disables the component. Reset clears the count and the
/// lamps.
/// </summary>
public class SoccerGate : UnityEngine.MonoBehaviour
{
	public UnityEngine.Texture2D lightOnTexture;
	public UnityEngine.Texture2D lightOffTexture;
	public UnityEngine.Renderer[] lights;
	public UnityEngine.AudioClip winSound;
	public UnityEngine.AudioClip goalSound;
	MainController_FingerSoccer mainController;
	
	public int score = 0;
	void Start ()
	{
		audio.enabled = UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) == 1;
		mainController = UnityEngine.GameObject.Find("MainController").GetComponent<MainController_FingerSoccer>();
	}

	void OnCollisionEnter(UnityEngine.Collision collision)
	{
		if (collision.collider.gameObject.tag == "SoccerBall")
		{
			++score;
			if (UnityEngine.PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
			{
				UnityEngine.Handheld.Vibrate();
			}

			UpdateLights();
			
			if (UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) == 1 && !audio.isPlaying)
			{
				audio.PlayOneShot(goalSound);
			}
			
			mainController.PlayCheerSound();

			// The ball is destroyed after scoring, so one ball counts as one goal.
			UnityEngine.Object.Destroy(collision.collider.gameObject);
		}
	}

	void UpdateLights()
	{
		for(int i = 0; i < lights.Length; ++i)
		{
			// A lamp is lit when its index is below the score; with 3 lamps and a score of 2,
			// lamps 0 and 1 are lit and lamp 2 is off.
			lights[i].material.mainTexture = (score <= i ? lightOffTexture : lightOnTexture);
		}
	}
	
	void Update ()
	{
		// Disabling the component below stops Update, so the win is reported once. Reset does not
		// re-enable it.
		if (score >= lights.Length && enabled)
		{
			if (UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) == 1)
			{
				audio.PlayOneShot(winSound);
			}
			
			// A ball in the blue gate scores for red, and the reverse for the red gate.
			if (gameObject.name == "GateBlue")
			{
				mainController.RedPlayerWins();
			}
			
			if (gameObject.name == "GateRed")
			{
				mainController.BluePlayerWins();
			}
			
			enabled = false;
		}
	}

	public void Reset()
	{
		score = 0;
		UpdateLights();
	}

	public int GetScore()
	{
		return score;
	}
}
