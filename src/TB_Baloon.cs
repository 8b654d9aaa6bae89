using UnityEngine;

public class TB_Baloon : MonoBehaviour
{
    public GameObject meshPrefab;

    protected GameObject mesh = null;

    float speed;

    // Use this for initialization
    void Start () {
        mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
        speed = Random.value * 5;
    }
	
	// Update is called once per frame
	void Update () {
        transform.position += new Vector3(0f, Time.deltaTime * speed, 0f);
	}
}
