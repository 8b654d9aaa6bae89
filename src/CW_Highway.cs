/*
 * Builds one highway segment from its model prefab and shows each child of TreesRoot on an
 * independent coin flip, so segments get different tree layouts.
 */
using UnityEngine;

public class CW_Highway : MonoBehaviour 
{
    public GameObject modelPrefab;
    private GameObject model;

    private void Start()
    {
        model = SharedFunctions.AttachPrefab(transform, modelPrefab);

        Transform treesRoot = model.transform.Find("TreesRoot");
        for(int i = 0; i < treesRoot.childCount; i++)
        {
            treesRoot.GetChild(i).gameObject.SetActive(Random.value < 0.5f);
        }
    }
    
}
