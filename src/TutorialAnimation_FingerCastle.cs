/*
 * Spawns a balloon, big balloon or shovel prefab as a child of its matching dummy, chosen by name;
 * other names do nothing.
 */
using UnityEngine;

public class TutorialAnimation_FingerCastle : MonoBehaviour 
{
    public GameObject balloonPrefab;
    public GameObject bigBalloonPrefab;
    public GameObject showelPrefab;
    public GameObject balloonDummy;
    public GameObject bigBalloonDummy;
    public GameObject shovelDummy;

    /// <summary>
    /// Inside, each Instantiate call passes a GameObject, so it resolves to the inherited
    /// Object.Instantiate rather than this string overload.
    /// </summary>
    void Instantiate(string iObjectName)
    {
        if(iObjectName == "Balloon")
        {
            GameObject balloonInstance;
            balloonInstance = Instantiate(balloonPrefab) as GameObject;
            // Parenting makes the instance follow the dummy's animated transform.
            balloonInstance.transform.parent = balloonDummy.transform;
        }
        if(iObjectName == "BigBalloon")
        {
            GameObject balloonInstance;
            balloonInstance = Instantiate(bigBalloonPrefab) as GameObject;
            balloonInstance.transform.parent = bigBalloonDummy.transform;
        }
        if(iObjectName == "Shovel")
        {
            GameObject shovelInstance;
            shovelInstance = Instantiate(showelPrefab) as GameObject;
            shovelInstance.transform.parent = shovelDummy.transform;
        }
    }
}
