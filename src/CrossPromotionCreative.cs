/*
 * Holds one cross-promotion creative's ID, image texture and download link, along with a State
 * enum that lists loading stages.
 */
using UnityEngine;

public class CrossPromotionCreative {
	public enum State {
		Idle,
		Loading,
		Ready,
		Failed,
	}
	
	public string 										creativeID = string.Empty;
	public Texture2D									image = null;	
	public string										downloadLink = string.Empty;
}
