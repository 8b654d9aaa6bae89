/*
 * Attaches a balloon's mesh and spawns an appear effect on Start, then calls the internalInit
 * hook, which can rely on mesh already existing.
 */
using UnityEngine;

public class CC_BalloonBase : MonoBehaviour
{
	public GameObject meshPrefab;
	public GameObject explosionPrefab;
	public GameObject itemAppearPrefab;
	
	protected GameObject mesh;
	
	protected virtual void internalInit()
	{
	}
	
	void Start ()
	{
		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
		
		GameObject appearEffect = Instantiate(itemAppearPrefab) as GameObject;
		appearEffect.transform.position = transform.position + new Vector3(0, 0.01f, 0);
		
		internalInit();
	}
	
	/// <summary>
	/// Spawns the optional explosion at the balloon's pose, then removes the balloon's GameObject.
	/// </summary>
	protected void Destroy()
	{
		if (explosionPrefab != null)
			Instantiate(explosionPrefab, transform.position, transform.rotation);

		Destroy(this.gameObject);
	}
}
