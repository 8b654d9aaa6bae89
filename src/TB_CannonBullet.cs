/*
 * Projectile with a mesh that removes itself once it drops below y -1 or collides with anything
 * not on the Buildings layer.
 */
using UnityEngine;

public class TB_CannonBullet : MonoBehaviour
{
    public GameObject meshPrefab;
    public float damage;

    // Use this for initialization
    void Start ()
    {
        SharedFunctions.AttachPrefab(transform, meshPrefab);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (transform.position.y < -1f)
	    {
            Destroy(gameObject);
        }
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer != LayerMask.NameToLayer("Buildings"))
            Destroy(gameObject);
    }
}
