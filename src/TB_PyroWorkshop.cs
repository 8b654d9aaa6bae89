/*
 * Pyro building whose start hook attaches and plays a smoke effect at its mesh's chimney dummy
 * before running the base hook.
 */
using UnityEngine;

public class TB_PyroWorkshop : TB_PyroBuilding
{
    public GameObject smokeEffectPrefab;

    private GameObject smokeEffect;

    protected override void internalStart()
    {
        Transform smokeDummy = mesh.transform.Find("Chimney/Smoke");
        smokeEffect = SharedFunctions.AttachPrefab(smokeDummy, smokeEffectPrefab);
        smokeEffect.GetComponent<ParticleSystem>().Play();

        base.internalStart();
    }
}
