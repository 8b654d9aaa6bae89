using UnityEngine;

public class TB_Bomb : MonoBehaviour
{
    public GameObject meshPrefab;
    public GameObject explosionPrefab;
    public float explosionRadius = 18f;

	// Use this for initialization
	void Start ()
    {
        SharedFunctions.AttachPrefab(transform, meshPrefab);
	}

    // Update is called once per frame
    void Update()
    {
        // A bomb explodes once it reaches ground height, y of zero or below.
        if (transform.position.y <= 0)
        {
            Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);

            Vector2 origin = new Vector2(transform.position.x, transform.position.z);
            GameObject[] buildings = GameObject.FindGameObjectsWithTag("Buildings");
            foreach (GameObject building in buildings)
            {
                // The blast is measured on the ground plane only (x and z), so building height
                // does not matter; with radius 18, a building 10 across and 15 ahead is at a
                // squared distance of 325, beyond 324, so it survives.
                if (Vector2.SqrMagnitude(new Vector2(building.transform.position.x, building.transform.position.z) - origin) < explosionRadius * explosionRadius)
                {
                    building.GetComponent<TB_Building>().Destroy();
                }
            }

            // Deactivated first so the bomb cannot run its Update again before the deferred
            // Destroy takes effect.
            gameObject.active = false;
            Destroy(gameObject);
        }
    }
}
