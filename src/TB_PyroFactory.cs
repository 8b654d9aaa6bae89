/*
 * Pyro building whose start hook attaches and plays a smoke effect at each of the two chimney
 * dummies in its mesh before running the base hook. The mesh must contain both dummy paths.
 */
using UnityEngine;

public class TB_PyroFactory : TB_PyroBuilding
{
    public GameObject smokeEffectPrefab;

    private GameObject smokeEffect1;
    private GameObject smokeEffect2;

    protected override void internalStart()
    {
        Transform smokeDummy = mesh.transform.Find("Reactor/Chimney1/Smoke1");
        smokeEffect1 = SharedFunctions.AttachPrefab(smokeDummy, smokeEffectPrefab);
        smokeEffect1.GetComponent<ParticleSystem>().Play();

        smokeDummy = mesh.transform.Find("Reactor/Chimney2/Smoke2");
        smokeEffect2 = SharedFunctions.AttachPrefab(smokeDummy, smokeEffectPrefab);
        smokeEffect2.GetComponent<ParticleSystem>().Play();

        base.internalStart();
    }
}
