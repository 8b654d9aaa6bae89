/*
 * Results screen for EdgeRunner, built on the shared one-player end view. ShowView starts the end
 * effect unless the previous state was the shop, and tints the effect's particles and the GUI
 * camera background by environment. Update scrolls the spiral texture from an animated transform,
 * and HideView turns the effect off.
 */
using UnityEngine;
using System;

[Serializable]
public class EdgeRunnerEndGame : OnePlayerGameEndGameView
{
	
	public GameObject endGameFX;
	public Renderer endGameFXSpiral;
	public Transform endGameFXSpiralOffset;
	public Color[] petalColors;
	public Color[] cameraColors;
	
	public void ShowView(int iLevel, float iLevelCompletePercentage, int iCoinBonus)
	{
		base.ShowView(iLevel, iLevelCompletePercentage, iCoinBonus);
		
		if (gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			endGameFX.SetActive(true);
			endGameFX.GetComponent<Animation>().Play("idle");
		
		}
		
		var particles = endGameFX.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in particles)
			{
				ParticleSystem.MainModule pmain = p.main;
				// petalColors and cameraColors are indexed by selectedEnvironmentID, so each needs
				// one colour per environment.
				pmain.startColor = petalColors[gameBaseView.mainController.edgeRunnerView.selectedEnvironmentID];
				GetGUICamera().backgroundColor = cameraColors[gameBaseView.mainController.edgeRunnerView.selectedEnvironmentID];
			}
			
		
	}
	
	public override void Update(Ray iCameraRay)
	{
		base.Update(iCameraRay);
		
		// Negating the offset transform's x turns its animated movement into a texture scroll: x =
		// 0.3 gives an offset of (-0.3, 0).
		endGameFXSpiral.material.mainTextureOffset = new Vector2(- endGameFXSpiralOffset.localPosition.x, 0);
	}
	
	public override void HideView()
	{
		base.HideView();
		endGameFX.SetActive(false);
	}
	
	protected override int GetNumberOfShopItems()
	{
		return gameBaseView.mainController.edgeRunnerView.GetNumberOfNotifications();
	}
}
