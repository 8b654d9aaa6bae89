/*
 * Shows the results at the end of a one-player level: whether it was completed, the level number,
 * the completion percent, and a coin bonus paid on completion. ShowView stores the outcome in
 * isLevelComplete and passes it to endGameAnimator as IsWinner. Each frame, Update follows layer 0
 * of the animator to show the gift, loop its idle sound and let a click start the pickup.
 */
using UnityEngine;

[System.Serializable]
public class OnePlayerGameEndGameView : GameEndGameBaseView
{
	public GameObject[] distanceRecord;
	public GameObject[] distanceNotRecord;

	public Renderer[]	levelDigits;
	public Renderer[]	percentDigits;

	public Renderer[]	coinBonusDigits9;
	public Renderer[]	coinBonusDigits99;

	public GameObject		gift;

	public AudioSource		giftIdleAudioSource;
	public AudioSource		loserRollInAudioSource;
	public AudioSource		takeGiftAudioSource;
	public AudioSource		winnerRollInAudioSource;

	public ParticleSystem	winnerFX;

	/// <summary>
	/// Holds the outcome from the last show that wasn't a return from the shop.
	/// </summary>
	protected bool	isLevelComplete;
	
	public void ShowView(int iLevel, float iLevelCompletePercentage, int iGoldBonus)
	{
		// Coming back from the shop shows the view again, keeping the outcome of the first show (the
		// level has been raised since). Skipping the payment in that case keeps the bonus from
		// being paid twice. A bonus of 3 gives 300 coins.
		if (gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			isLevelComplete = iLevelCompletePercentage >= 1.0f;
			if (isLevelComplete)
			{
				gameBaseView.mainController.GiveCoins(iGoldBonus * 100);
			}
		}

		ShowView();
		// Clamped after the completion test, so values above 1 still count as complete but the
		// percent never shows more than 100. For example, 0.874 shows as 87.
		iLevelCompletePercentage = Mathf.Min(iLevelCompletePercentage, 1.0f);
		
		endGameAnimator.SetBool("IsWinner", isLevelComplete);

		if (gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			if (isLevelComplete)
			{
				winnerRollInAudioSource.Play();
			}
			else
			{
				loserRollInAudioSource.Play();
			}

			foreach (GameObject lGO in distanceRecord)
				lGO.SetActive(isLevelComplete);

			foreach (GameObject lGO in distanceNotRecord)
				lGO.SetActive(!isLevelComplete);

			SharedFunctions.SplitDigit(iLevel, levelDigits, true);
			SharedFunctions.SplitDigit(Mathf.FloorToInt(iLevelCompletePercentage * 100), percentDigits, true);

			// Bonuses below 10 use the single-digit set and hide both two-digit renderers. Larger
			// bonuses use the two-digit set and hide the single digit.
			if (iGoldBonus < 10)
			{
				SharedFunctions.SplitDigit(iGoldBonus, coinBonusDigits9, true);
				coinBonusDigits99[0].gameObject.SetActive(false);
				coinBonusDigits99[1].gameObject.SetActive(false);
			}
			else
			{
				SharedFunctions.SplitDigit(iGoldBonus, coinBonusDigits99, true);
				coinBonusDigits9[0].gameObject.SetActive(false);
			}
		}
	}
	
	public override void HideView()
	{
		base.HideView();
	}
	
	public override void Update(Ray iCameraRay)
	{
		base.Update(iCameraRay);

		// The gift shows only in the IdleGift, PickupGift and IntroWinner states of layer 0.
		gift.SetActive(endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGift") ||
						endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("PickupGift") ||
						endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("IntroWinner"));

		// The idle sound loops by restarting whenever it stops while IdleGift is current, and it
		// stops as soon as the state changes.
		if (endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGift") && !giftIdleAudioSource.isPlaying)
			giftIdleAudioSource.Play();
		if (!endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGift") && giftIdleAudioSource.isPlaying)
			giftIdleAudioSource.Stop();

		// A click anywhere picks up the gift, since there is no hit test.
		if (endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleGift") && Input.GetMouseButtonDown(0))
		{
			endGameAnimator.Play("PickupGift");
			takeGiftAudioSource.Play();
			winnerFX.Play();
		}
	}
}
