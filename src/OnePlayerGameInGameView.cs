/*
 * Drives the one-player in-game HUD. A distance gauge empties as the score nears the target, and a
 * coin counter shows gold plus a silver fill. ShowView snapshots the controller's coin total, and
 * Update steps the shown total toward the live one, playing a counter sound on each step and the
 * gain animation when the gold part changes. Both GUI roots are optional, and a null root skips
 * its half.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class OnePlayerGameInGameView : GameInGameBaseView
{
	public GameObject	scoreCounterGUI;
	public Text			distanceLabel;
	public Image		distanceIcon;
	public GameObject	coinsCounterGUI;
	public Text			coinsLabel;
	public Image		coinsIcon;
	public AudioSource	gainGoldAudioSource;
	public AudioSource	coinCounterSoundSource;
	public AudioClip[]	coinCounterSounds;

	/// <summary>
	/// These shown totals trail the controller's real total, so the counter counts up instead of
	/// jumping.
	/// </summary>
	protected int lastGoldCollected;
	protected int lastCoinCollected;

	/// <summary>
	/// Seconds left before the counter may take its next step.
	/// </summary>
	private float coinSoundDelay;
	
	public void ShowView(float iTargetScore)
	{
		if (scoreCounterGUI != null)
		{
			scoreCounterGUI.SetActive(true);
			distanceLabel.text = ((int)iTargetScore).ToString();
			distanceIcon.fillAmount = 0.0f;
		}

		if(coinsCounterGUI != null)
		{
			coinsCounterGUI.SetActive(true);
			
			lastGoldCollected = MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected());
			lastCoinCollected = gameBaseView.mainController.GetCoinsCollected();
			coinsLabel.text = lastGoldCollected.ToString();
			coinsIcon.fillAmount = Mathf.Min(1, MainController.GetSilverCollected(lastCoinCollected) / 100.0f);
			coinSoundDelay = 0;
		}
	}
	
	public override void HideView()
	{
		if (scoreCounterGUI != null)
		{
			scoreCounterGUI.SetActive(false);
		}

		if(coinsCounterGUI != null)
		{
			coinsCounterGUI.SetActive(false);
		}
	}
	
	public virtual void Update(float iScore, float iTargetScore)
	{
		if (scoreCounterGUI != null)
		{
			// Fill runs from 1 at score 0 down to 0 at the target, and holds at 0 past it. A score
			// of 30 against a target of 120 gives 0.75.
			distanceIcon.fillAmount = Mathf.Max(0f, 1f - iScore / iTargetScore);
		}

		if(coinsCounterGUI != null)
		{
			coinsLabel.text = MainController.GetGoldCollected(lastCoinCollected).ToString();
			coinsIcon.fillAmount = Mathf.Min(1, MainController.GetSilverCollected(lastCoinCollected) / 100.0f);

			// The trigger and sound fire once per change of the shown gold, not once per coin.
			if (lastGoldCollected != MainController.GetGoldCollected(lastCoinCollected))
			{
				lastGoldCollected = MainController.GetGoldCollected(lastCoinCollected);
				coinsCounterGUI.GetComponent<Animator>().SetTrigger("GetCoin");
				gainGoldAudioSource.Play();
			}

			coinSoundDelay -= Time.deltaTime;

			// Each step closes two-thirds of the gap (floored, at least 1). From 30 behind, the
			// steps are +20, +6, +2, +1, +1. A drop in the real total snaps the shown value
			// straight down.
			if (lastCoinCollected != gameBaseView.mainController.GetCoinsCollected() && coinSoundDelay <= 0)
			{
				if (lastCoinCollected > gameBaseView.mainController.GetCoinsCollected())
					lastCoinCollected = gameBaseView.mainController.GetCoinsCollected();
				else
					lastCoinCollected += Mathf.FloorToInt(Mathf.Max(1, (gameBaseView.mainController.GetCoinsCollected() - lastCoinCollected) / 1.5f));

				if (coinCounterSoundSource != null)
				{
					SharedFunctions.PlayOneShot(coinCounterSoundSource, coinCounterSounds[Random.Range(0, coinCounterSounds.Length)], 1.0f);
					// The next step waits a quarter of the first clip's length, whichever clip
					// played. With no sound source the delay is never reset, so steps run every
					// frame.
					coinSoundDelay = coinCounterSounds[0].length / 4.0f;
				}
			}
		}
	}
}
