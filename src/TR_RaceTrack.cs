/*
 * Builds one toy race track on wake-up. It picks a track prefab, turns it one of two ways at
 * random, and fills that prefab's marker groups with walls, wall nodes, windmills and flags. On
 * iPad only it also adds the optional groups, toy cubes and buckets. Each child of a group, found
 * by name under the track, gets one prefab attached. The getters hand out the car start nodes
 * chosen here, and the checkpoint children become the ball spawner's spawn points.
 */
using UnityEngine;

public class TR_RaceTrack : MonoBehaviour {

    public GameObject[] raceTrackPrefabs;
    public GameObject wallPrefab;
    public GameObject wallNodePrefab;
    public GameObject toyCubePrefab;
    public GameObject windmillPrefab;
    public GameObject flagPrefab;
    public GameObject bucketRedPrefab;
    public GameObject bucketYellowPrefab;

    private MainController mainController;
    private GameObject raceTrack;
    private Transform carNodeRed;
    private Transform carNodeYellow;

    /// <summary>
    /// Returns null until Awake has run, as do the other car node getter.
    /// </summary>
    public Transform GetCarNodeRed() {

        return carNodeRed;
    }

    public Transform GetCarNodeYellow() {

        return carNodeYellow;
    }

    public Transform GetRaceTrack() {

        return raceTrack.transform;
    }

    private Transform road;
    private Transform[] checkpoints;

    
	void  Awake () {
        
        // links
        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();

        // instantiate race track
        if(GameBaseView.IsTutorialEnabled("ToyRace") == true) {
        
            raceTrack = SharedFunctions.AttachPrefab(transform, raceTrackPrefabs[0]);    // pick first track for tutorial
            
        } else {
        
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can
            // be picked; the array must not be empty.
            raceTrack = SharedFunctions.AttachPrefab(transform, raceTrackPrefabs[Random.Range(0, raceTrackPrefabs.Length)]);
        }
        // The X value of 270 is the same for both facings; Y is 0 or 180 with even odds, so the
        // same prefab can appear turned half around.
        raceTrack.transform.localRotation = Quaternion.Euler(new Vector3(270, Random.value <= 0.5f ? 0 : 180, 0));

        // find car nodes
        carNodeRed = raceTrack.transform.Find(raceTrack.transform.localRotation.eulerAngles.y == 0 ? "CarNodeYellow" : "CarNodeRed");
        // When the track is unturned the red car takes the child named CarNodeYellow, and when
        // turned 180 it takes CarNodeRed, so the two colors trade start nodes with the facing. The
        // test needs eulerAngles.y to read back as exactly 0 for the unturned case.
        carNodeYellow = raceTrack.transform.Find(raceTrack.transform.localRotation.eulerAngles.y == 0 ? "CarNodeRed" : "CarNodeYellow");
        
        // set road layer and mesh collider
        raceTrack.layer = LayerMask.NameToLayer("ToyRaceRoad");
        // The road gets a MeshCollider on the ToyRaceRoad layer. RoadPlain is optional and gets
        // the same layer and collider only when present.
        raceTrack.AddComponent<MeshCollider>();
        if(raceTrack.transform.Find("RoadPlain") != null) {
        
            raceTrack.transform.Find("RoadPlain").gameObject.layer = LayerMask.NameToLayer("ToyRaceRoad");
            raceTrack.transform.Find("RoadPlain").gameObject.AddComponent<MeshCollider>();
        }
        
        // instantiate walls
        Transform wallTransform = raceTrack.transform.Find("Walls");
        // Walls and WallNodes must exist in every track prefab, since they are read without a null
        // check. Their Optional counterparts are added only on iPad.
        for(int i = 0; i < wallTransform.childCount; i++) {
        
            SharedFunctions.AttachPrefab(wallTransform.GetChild(i), wallPrefab);
        }
        if(SharedFunctions.IsIPAD() == true) {
        
            Transform wallOptionalTransform = raceTrack.transform.Find("WallsOptional");
            if(wallOptionalTransform != null) {

                for(int i = 0; i < wallOptionalTransform.childCount; i++) {

                    SharedFunctions.AttachPrefab(wallOptionalTransform.GetChild(i), wallPrefab);
                }
            }
        }

        // instantiate wall nodes
        Transform wallNodeTransform = raceTrack.transform.Find("WallNodes");
        for(int i = 0; i < wallNodeTransform.childCount; i++) {

            SharedFunctions.AttachPrefab(wallNodeTransform.GetChild(i), wallNodePrefab);
        }
        if(SharedFunctions.IsIPAD() == true) {

            Transform wallNodeOptionalTransform = raceTrack.transform.Find("WallNodesOptional");
            if(wallNodeOptionalTransform != null) {

                for(int i = 0; i < wallNodeOptionalTransform.childCount; i++) {

                    SharedFunctions.AttachPrefab(wallNodeOptionalTransform.GetChild(i), wallNodePrefab);
                }
            }
        }
        
        // instantiate toy cubes
        if(SharedFunctions.IsIPAD() == true) { // only for ipad

            // Each cube marker is filled on its own one-half draw, so the count varies between
            // runs; 8 markers give 4 cubes on average.
            Transform toyCubes = raceTrack.transform.Find("ToyCubes");
            if(toyCubes != null) {

                for(int i = 0; i < toyCubes.childCount; i++) {

                    if(Random.value <= 0.5) {       // only 50% of cubes are set

                        SharedFunctions.AttachPrefab(toyCubes.GetChild(i), toyCubePrefab);
                    }
                }
            }
        }

        // instantiate windmills
        Transform windmillTransform = raceTrack.transform.Find("Windmills");
        // Windmills and Flags are optional groups, and a prefab without them simply gets none.
        if(windmillTransform != null) {

            for(int i = 0; i < windmillTransform.childCount; i++) {

                SharedFunctions.AttachPrefab(windmillTransform.GetChild(i), windmillPrefab);
            }
        }
        if(SharedFunctions.IsIPAD() == true) {

            Transform windmillOptionalTransform = raceTrack.transform.Find("WindmillsOptional");
            if(windmillOptionalTransform != null) {

                for(int i = 0; i < windmillOptionalTransform.childCount; i++) {

                    SharedFunctions.AttachPrefab(windmillOptionalTransform.GetChild(i), windmillPrefab);
                }
            }
        }

        // instantiate flags
        Transform flagTransform = raceTrack.transform.Find("Flags");
        if(flagTransform != null) {

            for(int i = 0; i < flagTransform.childCount; i++) {

                SharedFunctions.AttachPrefab(flagTransform.GetChild(i), flagPrefab);
            }
        }

        // instantiate buckets
        if(SharedFunctions.IsIPAD() == true) {

            // Red and yellow buckets use the same independent one-half draw per marker as the toy
            // cubes.
            Transform redBucketTransform = raceTrack.transform.Find("RedBuckets");
            if(redBucketTransform != null) {

                for(int i = 0; i < redBucketTransform.childCount; i++) {

                    if(Random.value <= 0.5) {       // only 50% of buckets are set

                        SharedFunctions.AttachPrefab(redBucketTransform.GetChild(i), bucketRedPrefab);
                    }
                }
            }

            Transform yellowBucketTransform = raceTrack.transform.Find("YellowBuckets");
            if(yellowBucketTransform != null) {

                for(int i = 0; i < yellowBucketTransform.childCount; i++) {

                    if(Random.value <= 0.5) {       // only 50% of buckets are set

                        SharedFunctions.AttachPrefab(yellowBucketTransform.GetChild(i), bucketYellowPrefab);
                    }
                }
            }
        }

        // fill checkpoints array
        checkpoints = new Transform[raceTrack.transform.Find("Checkpoints").childCount];
        // The array keeps the child order of the Checkpoints group, which must exist; a group with
        // no children gives an empty array.
        for(int i = 0; i < checkpoints.Length; i++) {

            checkpoints[i] = raceTrack.transform.Find("Checkpoints").GetChild(i);
        }
        // The ball spawner receives this same array, so its spawn points are this track's
        // checkpoints.
        mainController.toyRaceView.ballSpawner.ballSpawnPoint = checkpoints;
    }
}
