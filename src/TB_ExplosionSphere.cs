/*
 * Grows the sphere toward scale 2 while fading its material alpha to zero, and removes the sphere
 * once its x scale reaches 99 percent of that target.
 */
using UnityEngine;

public class TB_ExplosionSphere : MonoBehaviour
{
    private const float kTargetSize = 2F;
    private Color destColor;
    
    void Start()
    {
        this.destColor = new Color(
            this.GetComponent<Renderer>().material.color.r,
            this.GetComponent<Renderer>().material.color.g,
            this.GetComponent<Renderer>().material.color.b,
            0
        );
    }
    
    // Update is called once per frame
    void Update()
    {
        // Lerping by deltaTime times 10 closes a fraction of the remaining gap each frame, so the
        // scale only approaches 2; the 1.98 threshold below is what ends the effect.
        this.transform.localScale = Vector3.Lerp(this.transform.localScale, Vector3.one * kTargetSize * 1f, Time.deltaTime * 10);
        this.GetComponent<Renderer>().material.color = Color.Lerp(this.GetComponent<Renderer>().material.color, this.destColor, Time.deltaTime * 5);

        if (this.transform.localScale.x >= kTargetSize * 0.99f)
        {
            Destroy(this.gameObject);
        }
    }
}
