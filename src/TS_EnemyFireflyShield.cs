/*
 * Trigger on the Firefly's shield: destroys each entering FriendlyBullet and reports its position
 * to the parent TS_EnemyFirefly.
 */
using UnityEngine;

public class TS_EnemyFireflyShield : MonoBehaviour
{
  private void OnTriggerEnter(Collider other)
  {
    if (other.gameObject.tag == "FriendlyBullet")
    {
      Destroy(other.gameObject);

      transform.parent.GetComponent<TS_EnemyFirefly>().OnDamageShield(other.transform.position);
    }
  }
}
