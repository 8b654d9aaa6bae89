/*
 * Tutorial tile that fades an in-world tutorial screen in while a run is in progress and the
 * player is under z = 30, and fades it out otherwise. The screen is shown only while the
 * EdgeRunner tutorial is still enabled.
 */
using UnityEngine;

public class ER_TutorialTile : ER_Tile
{

	private Renderer tutorialScreen;
	private ER_Player player;

	// Use this for initialization
	void Start ()
	{
		base.Start ();
		tutorialScreen = model.transform.Find ("NextTiles/Tutorial").GetComponent<Renderer> ();
		tutorialScreen.gameObject.SetActive (GameBaseView.IsTutorialEnabled ("EdgeRunner"));
		player = FindObjectOfType<ER_Player> ();
		tutorialScreen.SetAlpha (0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update ();
		if (tutorialScreen.gameObject.activeSelf) {
			bool playerInRange = player.GetState () == ER_Player.State.InGame && player.transform.localPosition.z < 30;
			// A lerp factor of deltaTime * 10 eases alpha toward 1 or 0 over several frames
			// instead of snapping.
			tutorialScreen.SetAlpha (Mathf.Lerp (tutorialScreen.material.color.a, playerInRange ? 1 : 0, Time.deltaTime * 10));
		}
	}
}
