/*
 * In Awake, attaches the model prefab through SharedFunctions.AttachPrefab, plays startAnimation
 * on its Animation component when the name is non-empty, then calls baseAwake so subclasses can
 * extend the setup.
 */
using UnityEngine;

public class InstantiateModel : MonoBehaviour {

    public GameObject modelPrefab;
    public string startAnimation;

    protected GameObject model;

    protected virtual void baseAwake()
    {
    }
	
	void Awake() 
    {
        model = SharedFunctions.AttachPrefab( transform, modelPrefab );
        if ( startAnimation.Length > 0 )
        {
            model.GetComponent< Animation >( ).Play( startAnimation );
        }

        baseAwake();
	}
}
