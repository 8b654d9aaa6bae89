/*
 * Skins one runner tile for the environment chosen in EdgeRunnerView and gives out its connection
 * points. On awake, baseAwake picks the tile texture and ground material by selectedEnvironmentID.
 * Update returns a finished "Rollin" animation to "Idle". EdgeRunnerView calls WarmUp on tiles
 * spawned close to the player and GetNextTileNodePosition to place the next tile.
 */
using UnityEngine;

public class ER_Tile : InstantiateModel
{
	public Texture[] tileColor;

	public Material[] groundMaterial;

	protected override void baseAwake()
	{
		MainController mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		
		Transform tileTransform = model.transform.Find("Tile");
		
		if (tileTransform != null)
		{
			// tileColor and groundMaterial are both indexed by selectedEnvironmentID, so each
			// needs one entry per environment.
			tileTransform.GetComponent<Renderer>().material.mainTexture = tileColor[mainController.edgeRunnerView.selectedEnvironmentID];
			
			Transform ground = tileTransform.Find("Ground");
			
			if (ground != null && mainController.edgeRunnerView.selectedEnvironmentID == 2)
				ground.gameObject.SetActive(false);
			
			if (ground != null)
				ground.GetComponent<Renderer>().material = groundMaterial[mainController.edgeRunnerView.selectedEnvironmentID];
		}
	}

	// Use this for initialization
	public void Start ()
	{
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (model.GetComponent<Animation>() != null && model.GetComponent<Animation>().IsPlaying("Rollin") && model.GetComponent<Animation>()["Rollin"].normalizedTime >= 1.0f)
			model.GetComponent<Animation>().Play("Idle");
	}
	
	public void WarmUp()
	{
		if (model.GetComponent<Animation>() != null)
		{
			model.GetComponent<Animation>().Play("Idle");
		}
	}
	
	public Vector3 GetNextTileNodePosition(int NodeID)
	{
		// The node name is built from the ID, e.g. 3 finds "NextTiles/NextTile3"; x is dropped so
		// chained tiles stay at x = 0.
		Vector3 pos = model.transform.Find("NextTiles/NextTile" + NodeID.ToString()).position;
		return new Vector3(0, pos.y, pos.z);
	}
}
