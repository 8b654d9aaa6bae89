/*
 * Expanding explosion sphere. Awake attaches the model and sets the scale to startSize. Update
 * grows the scale toward endSize over the length of the Explosion clip, and drives the texture
 * offset and colour from animated helper nodes. It destroys itself once the clip time reaches the
 * clip length. TS_EnemyMine overwrites endSize right after instantiation, before the first Update.
 */
using UnityEngine;

public class TS_EnemyMineExplosion : MonoBehaviour
{
  public GameObject modelPrefab;

  private GameObject model;

  public float startSize;
  public float endSize;

  public float maxDamage;

  private Transform offsetNode;
  private Transform alphaNode;

  private Renderer explosion;

	void Awake ()
  {
    model = SharedFunctions.AttachPrefab(transform, modelPrefab);
    model.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

    offsetNode = model.transform.Find("ExplosionSphereOffset");
    alphaNode = model.transform.Find("ExplosionSphereAlpha");

    explosion = model.transform.Find("ExplosionSphere").GetComponent<Renderer>();

    transform.localScale = Vector3.one * startSize;
	}
	
	void Update ()
  {
    float time = model.GetComponent<Animation>()["Explosion"].time;
    float total = model.GetComponent<Animation>()["Explosion"].length; 

    // Progress is clamped to 1; halfway through the clip the scale sits midway between startSize
    // and endSize.
    transform.localScale = Vector3.one * Mathf.Lerp(startSize, endSize, Mathf.Min(1f, time / total));

    explosion.material.mainTextureOffset = new Vector2(-offsetNode.localPosition.x, -offsetNode.localPosition.y);
    // Lerp clamps t, so alpha-node x = 0 gives black and x = -1 gives white.
    explosion.material.color = Color.Lerp(Color.white, Color.black, 1f + alphaNode.localPosition.x);

    if (time >= total)
      Destroy(gameObject);

	}
}
