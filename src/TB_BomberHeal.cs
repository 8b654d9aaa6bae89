/*
 * Attaches a heal animation prefab to this object, then attaches the effect prefab under every
 * transform in it, itself included, whose name starts with "Particle".
 */
using UnityEngine;

public class TB_BomberHeal : MonoBehaviour
{
    public GameObject fxAnimationPrefab;
    public GameObject fxPrefab;
	
	void Start ()
    {
        GameObject fx = SharedFunctions.AttachPrefab(transform, fxAnimationPrefab);

        foreach (Transform child in fx.GetComponentsInChildren<Transform>())
        {
            if (child.name.StartsWith("Particle"))
                SharedFunctions.AttachPrefab(child, fxPrefab);
        }
    }
}
