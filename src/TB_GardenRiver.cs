using UnityEngine;

public class TB_GardenRiver : MonoBehaviour
{
    public GameObject meshPrefab;

    GameObject mesh;
    Renderer river;

    // Use this for initialization
    void Start ()
    {
        mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);

        river = mesh.transform.Find("River").GetComponent<Renderer>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // move texture of water to get an effect of moving water
        river.material.mainTextureOffset = new Vector2(-1.0f * Time.time, 0);
    }
}
