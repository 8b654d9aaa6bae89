/*
 * Render-queue constants plus a helper that orders an object's child renderers by height.
 */
using UnityEngine;

public class RenderQueue
{
	public const int kGeometry = 2000;
	public const int kTransparent = 3000;

	public static void SortByY( GameObject iGameObject, float iFrom, float iTo )
	{
		Renderer[] renderers = iGameObject.GetComponentsInChildren<Renderer> ();
		foreach( Renderer render in renderers ){
			// Y maps linearly from iFrom to iTo onto queues 3099 to 3999; a renderer halfway
			// between gets 3099 + 450 = 3549.
			float percentage = (render.transform.position.y - iFrom)/(iTo - iFrom);
			int addition = Mathf.RoundToInt( percentage*900 );
			render.material.renderQueue = kTransparent+99+addition;
		}
	}
}
