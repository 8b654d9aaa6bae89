/*
 * Rocket spawned by destroyed pyro buildings. Start attaches a randomly picked firework prefab,
 * then a mesh and a trail on its rocket node. Once that node falls to ground level, the rocket
 * spawns an explosion, destroys buildings within explosionRadius on the x-z plane and removes
 * itself.
 */
using UnityEngine;
using System.Collections;

public class TB_PyroRocket : MonoBehaviour
{
    public GameObject meshPrefab;
    public float explosionRadius = 18f;

    public GameObject[] fxPrefabs;
    public GameObject explosionPrefab;
    public GameObject trailEffectPrefab;

    private GameObject fx;
    private Transform rocketNode;

    /// <summary>
    /// Static pool shared by all rockets. Each pick removes its entry, and the pool refills from
    /// fxPrefabs when it is empty, so no entry repeats until the pool runs out.
    /// </summary>
    static ArrayList fxLeft;

    // Use this for initialization
    void Start()
    {
        if (fxLeft == null)
            fxLeft = new ArrayList();

        if (fxLeft.Count <= 0)
            fxLeft.AddRange(fxPrefabs);

        GameObject fxPrefab = (GameObject)fxLeft[Random.Range(0, fxLeft.Count)];
        fxLeft.Remove(fxPrefab);
        fx = SharedFunctions.AttachPrefab(transform, fxPrefab);

        rocketNode = fx.transform.Find("RocketRotation/RocketNode");
        SharedFunctions.AttachPrefab(rocketNode, meshPrefab);
        SharedFunctions.AttachPrefab(rocketNode, trailEffectPrefab);
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the fx root unrotated relative to the rocket every frame.
        fx.transform.localRotation = Quaternion.identity;

        if (rocketNode.position.y <= 0)
        {
            Instantiate(explosionPrefab, rocketNode.position, explosionPrefab.transform.rotation);

            Vector2 origin = new Vector2(rocketNode.position.x, rocketNode.position.z);

            GameObject[] buildings = GameObject.FindGameObjectsWithTag("Buildings");
            foreach (GameObject building in buildings)
            {
                // This is a strict less-than test on the ground plane: with radius 18, a building
                // 17 away (289) is destroyed, while one 18 away (324) is not.
                if (Vector2.SqrMagnitude(new Vector2(building.transform.position.x, building.transform.position.z) - origin) < explosionRadius * explosionRadius)
                {
                    building.GetComponent<TB_Building>().Destroy();
                }
            }

            gameObject.active = false;
            Destroy(gameObject);
        }
    }
}
