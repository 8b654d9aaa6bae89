/*
 * Dresses the backdrop on wake-up: a random model is attached under this object, then its renderer
 * and its Carpet child each get a random color from their arrays.
 */
using UnityEngine;

public class TR_RaceTrackBackground : MonoBehaviour {

    public GameObject[] models;
    public Color[] groundColors;
    public Color[] carpetColors;
    private GameObject background;

    private void Awake() {

        // instantiate
        background = SharedFunctions.AttachPrefab(transform, models[Random.Range(0, models.Length)]);
        
        // random color for backgound and carpet
        background.GetComponent<Renderer>().material.color = groundColors[Random.Range(0, groundColors.Length)];
        background.transform.Find("Carpet").GetComponent<Renderer>().material.color = carpetColors[Random.Range(0, carpetColors.Length)];
    }
}
