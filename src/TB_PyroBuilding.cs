/*
 * Building that, when destroyed, plays a random destroy sound and spawns one rocketPrefab at its
 * position for each count in rockets.
 */
using UnityEngine;

public class TB_PyroBuilding : TB_Building
{
    public GameObject rocketPrefab;
    public AudioSource[] destroySound;
    public int rockets;

    protected override void internalDestroy()
    {
        base.internalDestroy();

        destroySound[Random.Range(0, destroySound.Length)].Play();

        for (int i = 0; i < rockets; ++ i)
        {
            Instantiate(rocketPrefab, transform.position, Quaternion.identity);
        }
    }
}
