/*
 * Each LateUpdate, copies animated local x positions onto materials, multiplied by 100: the node
 * positions become V texture offsets and three nodes set the alpha. A node at x = -0.01 gives an
 * alpha of 1.0.
 */
using UnityEngine;
using System;

[Serializable]
public class PaintSplashIntroView : GameIntroBaseView {
	
	
	public Transform[] uvOffsetNode;
	public Renderer[] uvOffset;
	
	public Transform alphaNode123;
	public Transform alphaNode45;
	public Transform alphaNode6;
	
	public void LateUpdate ()
	{
		// uvOffsetNode must have at least as many entries as uvOffset, and uvOffset needs at least
		// six for the alpha lines below.
		for (int i = 0; i < uvOffset.Length; i ++)
			uvOffset[i].material.mainTextureOffset = new Vector2(0.0f, -(100.0f * uvOffsetNode[i].transform.localPosition.x));
		// Entries 0–2 share one alpha node, entries 3–4 share another, and entry 5 has its own.
		SharedFunctions.SetAlpha(uvOffset[0], -alphaNode123.localPosition.x * 100.0f);
		SharedFunctions.SetAlpha(uvOffset[1], -alphaNode123.localPosition.x * 100.0f);
		SharedFunctions.SetAlpha(uvOffset[2], -alphaNode123.localPosition.x * 100.0f);
		SharedFunctions.SetAlpha(uvOffset[3], -alphaNode45.localPosition.x * 100.0f);
		SharedFunctions.SetAlpha(uvOffset[4], -alphaNode45.localPosition.x * 100.0f);
		SharedFunctions.SetAlpha(uvOffset[5], -alphaNode6.localPosition.x * 100.0f);
	}
}
