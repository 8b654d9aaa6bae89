/*
 * Shared setup and removal for balloon-like objects. Start attaches the mesh prefab, spawns the
 * appear effect just above the object, then calls the internalInit hook, so overrides can already
 * use mesh. Destroy spawns the optional explosion, then removes the object.
 */
using UnityEngine;

public class BalloonBase : MonoBehaviour
{
	public GameObject meshPrefab;
	public GameObject explosionPrefab;
	public GameObject itemAppearPrefab;
    protected GameObject mesh;

	// Use this for initialization
	void Start ()
    {
		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);

		//appear spell items
		GameObject obj = GameObject.Instantiate(itemAppearPrefab) as GameObject;
		obj.transform.position = transform.position + new Vector3(0, 0.01f, 0);
        
		internalInit();
	}

	protected virtual void internalInit()
	{
	}

	protected void Destroy()
	{
		if (explosionPrefab != null)
		{
			GameObject.Instantiate(explosionPrefab, transform.position, transform.rotation);
		}

		GameObject.Destroy(gameObject);
	}
}
