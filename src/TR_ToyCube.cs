/*
 * Sets the cube's rigidbody mass from its world scale when it starts.
 */
using UnityEngine;

public class TR_ToyCube : MonoBehaviour {

    void Start() {
    
        GetComponent<Rigidbody>().mass = transform.lossyScale.magnitude * 0.5f;
    }
}
