/*
 * Drives the bomber mode's in-game HUD. ShowView resets ammo, repair price and the tutorial or
 * score widgets. Update runs each frame to refill and show bombs, show the repair button, detect
 * the win and turn mouse presses into bomb drops. HideView destroys leftover bullets, explosions
 * and bombs and resets the static cannon counter. Tutorial mode, read from ToyBomberSettings,
 * skips the inherited score display and the win check. The bomb stock is a float shared by
 * UpdateScore and DropBomb, so refill builds up fractionally between whole bombs.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ToyBomberInGameView : OnePlayerGameInGameView {

	public override void Init(GameBaseView iGameBaseView) {
		base.Init(iGameBaseView);
	}

	// #############################################################
	public void ShowView(float iTargetScore) {

		// In tutorial mode the inherited ShowView is skipped entirely.
		if(ToyBomberSettings.IsTutorialEnabled() == false) {
			base.ShowView(iTargetScore);
		}

		// Play propeler audio...
		propelerAudio.Play();

		// Grant some ammunition at start...
		availableBombs = 4;

		if(ToyBomberSettings.IsTutorialEnabled() == false)
			scoreCounterGUI.SetActive(true);

		tutorialGUI.SetActive(ToyBomberSettings.IsTutorialEnabled());

		bombGUI.SetActive(true);

		buttonBombActive.fillAmount = 0;

		// Shows each slot whose index is below maxBombs; UpdateScore trims the visible slots to
		// whole bombs on the next frame.
		for(int bombIndex = 0; bombIndex < buttonBombSlots.Length; ++bombIndex) {
			buttonBombSlots[bombIndex].gameObject.SetActive(bombIndex < maxBombs);
		}

		// Starts the tutorial clip only if it is not already running, so reopening the view does
		// not restart it midway.
		if(ToyBomberSettings.IsTutorialEnabled() && tutorialGUI.GetComponent<Animation>().isPlaying == false)
		    tutorialGUI.GetComponent<Animation>().Play();
		
		// The repair price starts over at 1 for each game; OnRepair doubles it.
		repairCost = 1;
	}

	public override void HideView() {

		base.HideView();

		// These scene-wide searches destroy every tagged bullet and the objects of every
		// explosion, cannon-ball explosion and bomb component.
		GameObject[] bullets = GameObject.FindGameObjectsWithTag("TB_CannonBullet");

		for (int bulletIndex = 0; bulletIndex < bullets.Length; ++bulletIndex) {
			GameObject.Destroy(bullets[bulletIndex]);
		}

		TB_Explosion[] explosions = (TB_Explosion[]) GameObject.FindObjectsOfType(typeof(TB_Explosion));

		for (int explosionIndex = 0; explosionIndex < explosions.Length; ++explosionIndex) {
			GameObject.Destroy(explosions[explosionIndex].gameObject);
		}

		TB_CannonBallExplosion[] cannonBallExplosions = (TB_CannonBallExplosion[]) GameObject.FindObjectsOfType(typeof(TB_CannonBallExplosion));

		for (int cannonBallExplosionIndex = 0; cannonBallExplosionIndex < cannonBallExplosions.Length; ++cannonBallExplosionIndex) {
			GameObject.Destroy(cannonBallExplosions[cannonBallExplosionIndex].gameObject);
		}

		PS_Bomb[] bombs = (PS_Bomb[]) GameObject.FindObjectsOfType(typeof(PS_Bomb));
		
		for (int bombIndex = 0; bombIndex < bombs.Length; ++bombIndex) {
			GameObject.Destroy(bombs[bombIndex].gameObject);
		}

		// The counter is static, so without this reset it would carry into the next game.
		TB_Cannon.cannonsDestroyed = 0;

		tutorialGUI.gameObject.SetActive(false);
		bombGUI.SetActive(false);
		repairButtonGUI.SetActive(false);

		propelerAudio.Stop();
	}

	public void Update() {

		// Remaining score is clamped at zero: with 500 required and a score of 620, the base view
		// gets 0 and 500.
		if(ToyBomberSettings.IsTutorialEnabled() == false)
			base.Update(Mathf.Max(0, ToyBomberView.GetRequiredLevelScore(gameBaseView.mainController.toyBomberView.GetLevel()) - gameBaseView.mainController.toyBomberView.player.GetScore()), ToyBomberView.GetRequiredLevelScore(gameBaseView.mainController.toyBomberView.GetLevel()));

		UpdateScore();

		if(gameBaseView.mainController.toyBomberView.player.IsEnabled() == false)
			 gameBaseView.mainController.toyBomberView.player.Enable();
				
		// normalizedTime reaches 1 when the clip finishes its first pass, and the tutorial overlay
		// is hidden from then on.
		if(ToyBomberSettings.IsTutorialEnabled() && 
		   				tutorialGUI.GetComponent<Animation>()[tutorialGUI.GetComponent<Animation>().clip.name].normalizedTime >= 1)
			tutorialGUI.SetActive(false);


		// Shown only while the player is dead, gold covers repairCost and the cost is at most 99.
		// As the cost doubles through 1, 2, 4 … 64, 128, the button stays hidden after the seventh
		// repair.
		repairButtonGUI.SetActive(gameBaseView.mainController.toyBomberView.player.IsAlive() == false && 
		                          MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected()) >= repairCost && repairCost <= 99);
		
		if(repairButtonGUI.activeSelf) {
			repairButtonCost.text = repairCost.ToString();
			repairButtonProgress.fillAmount = gameBaseView.mainController.toyBomberView.player.GetLeftTimeToRepairNormalized();
		}

		// The score is floored before comparing, so 499.9 against a required 500 does not win.
		if(Mathf.FloorToInt(gameBaseView.mainController.toyBomberView.player.GetScore()) >= ToyBomberView.GetRequiredLevelScore(gameBaseView.mainController.toyBomberView.GetLevel()) 
				&& ToyBomberSettings.IsTutorialEnabled() == false) {

			// He won!
			gameBaseView.mainController.toyBomberView.player.OnWin();

			// Tell the other scripts they can stop updating.
			gameBaseView.EnterState(GameBaseView.State.EndGame);
		}
		
		//check if we should drop a bomb
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			DropBomb();
	}

	public void LateUpdate() {
	}
	// #############################################################
	public void UpdateScore() {

		// Refills at 0.625 bombs per second, capped at maxBombs: from empty, the first whole bomb
		// is ready after 1.6 seconds.
		if(availableBombs < maxBombs) {
			availableBombs = Mathf.Min(maxBombs, availableBombs + (Time.deltaTime) * 0.625f);
		}

		// Lerp clamps its factor to 0..1, so the fill tracks progress toward the first bomb and
		// stays full while at least one bomb is available.
		buttonBombActive.fillAmount = Mathf.Lerp(0, 1, availableBombs);

		for(int i = 0; i < buttonBombSlots.Length; ++i) {
			// Slots show only for whole bombs: at 2.7 bombs, slots 0 and 1 are visible.
			buttonBombSlots[i].gameObject.SetActive(i < Mathf.FloorToInt(availableBombs));	
		}
	}

	public void DropBomb() {
		
		// Only a whole bomb can drop: 1.4 bombs drops one and leaves 0.4 to keep refilling.
		if(availableBombs >= 1) {
			gameBaseView.mainController.toyBomberView.player.DropBomb();
			availableBombs--;
		}
	}

	public void OnRepair() {
		
		// Charges repairCost * 100 coins, then doubles the cost for the next repair.
		gameBaseView.mainController.SetCoinsCollected(gameBaseView.mainController.GetCoinsCollected() - (repairCost * 100));
		repairCost += repairCost;

		gameBaseView.mainController.toyBomberView.player.OnRepair();
		
		// Stores the post-payment totals in the inherited lastCoinCollected and lastGoldCollected.
		lastCoinCollected = gameBaseView.mainController.GetCoinsCollected();
		lastGoldCollected = MainController.GetGoldCollected(lastCoinCollected);
	}
	
	public AudioSource propelerAudio;

	public GameObject tutorialGUI;
	public GameObject bombGUI;
	public GameObject repairButtonGUI;

	public Image buttonBombActive;
	public GameObject[] buttonBombSlots;

	public Image repairButtonProgress;
	public Text repairButtonCost;

	/// <summary>
	/// A float so UpdateScore can build up partial bombs; it starts full and ShowView resets it to
	/// 4.
	/// </summary>
	private float availableBombs = 4;
	private float maxBombs = 4;

	private int repairCost = 1;
}
