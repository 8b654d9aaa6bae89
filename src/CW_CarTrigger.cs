/*
 * Reports to the parent CW_Car whether anything other than the cars' own trigger zones overlaps
 * this zone, and whether that overlap is the wheelchair; a zone named FrontTrigger also sounds the
 * parent car's horn when the wheelchair enters it.
 */
using UnityEngine;

public class CW_CarTrigger : MonoBehaviour 
{
    public bool isColliding;
    public bool isPlayer;

    private void OnTriggerStay(Collider iOther)
    {
        if(iOther.name == "LeftTrigger" || iOther.name == "RightTrigger" || iOther.name == "FrontTrigger") return;
        // With several overlaps in one frame, the last collider reported decides isPlayer.
        isPlayer = iOther.name == "Wheelchair";
        isColliding = true;
    }

    private void OnTriggerEnter(Collider iOther)
    {
        // The parent must carry a CW_Car for this lookup.
        if(gameObject.name == "FrontTrigger" && iOther.name == "Wheelchair") transform.parent.GetComponent<CW_Car>().PlayHornSound();
    }
}
