/*
 * Slows the skybox's default animation to a tenth of its speed and sets render queues so that Sky
 * (1000) draws before Clouds (1001).
 */
using UnityEngine;

public class TB_Skybox : MonoBehaviour
{
	void Start ()
    {
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 0.1f;

        Component[] skyboxRenderers = GetComponentsInChildren(typeof(Renderer));

        foreach (Renderer renderer in skyboxRenderers)
        {
            if (renderer.name == "Clouds")
                renderer.material.renderQueue = 1001;

            if (renderer.name == "Sky")
                renderer.material.renderQueue = 1000;
        }
    }
}
