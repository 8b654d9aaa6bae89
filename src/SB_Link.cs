/*
 * Wraps one web strand from the scene as a graph edge between coin nodes; the view uses it both
 * for pathfinding and as the visible strand. The one-node form has both ends equal, no glow
 * renderer and is non-transitional, so destination searches skip it. The two-node form can be
 * travelled and has a glow. Whether the edge exists is held only in the strand GameObject's
 * activeSelf, so hiding the strand removes it from the graph.
 */
using UnityEngine;
using System.Collections;

public class SB_Link {
	private bool isTransitional;
	private SB_Node nodeA;
	private SB_Node nodeB;
	private GameObject spiderWeb;
	private Renderer spiderWebGlow;
	
	public SB_Link(SB_Node iNode, GameObject iSpiderWeb) {
		isTransitional = false;
		nodeA = nodeB = iNode;
		spiderWeb = iSpiderWeb;
		spiderWebGlow = null;
	}
	
	public SB_Link(SB_Node iNodeA, SB_Node iNodeB, GameObject iSpiderWeb, Renderer iSpiderWebGlow) {
		isTransitional = true;
		nodeA = iNodeA;
		nodeB = iNodeB;
		spiderWeb = iSpiderWeb;
		spiderWebGlow = iSpiderWebGlow;
	}
	
	public void Reset() {
		spiderWeb.SetActive(true);
		if(spiderWebGlow != null) {
			SharedFunctions.SetAlpha(spiderWebGlow, 0);
		}
	}
	
	public bool IsActive() {
		return spiderWeb.activeSelf;
	}
	
	public bool IsTransitional() {
		return isTransitional;
	}
	
	public SB_Node GetNodeA() {
		return nodeA;
	}
	
	public SB_Node GetNodeB() {
		return nodeB;
	}
	
	public void SetActive(bool iValue) {
		spiderWeb.SetActive(iValue);
	}
	
	public bool HasNode(SB_Node iValue) {
		return nodeA == iValue || nodeB == iValue;
	}
	
	public bool HasNode(ArrayList iNodes) {
		foreach(SB_Node node in iNodes) {
			if(node == nodeA || node == nodeB) {
				return true;
			}
		}
		return false;
	}
	
	public void Update(bool iIsDestination, Color iGlowColor) {
		// Update glow.
		if(spiderWebGlow != null) {
			// Eases alpha toward 1 on destination edges and toward 0 otherwise; at 60 fps the
			// factor is about 7/60 ≈ 0.12 of the remaining gap per frame.
			SharedFunctions.SetAlpha(spiderWebGlow, Mathf.Lerp(spiderWebGlow.material.color.a, iIsDestination ? 1 : 0, Time.deltaTime * 7));
		}
		
		// Scrolls the glow texture and recolours it to the turn's colour, keeping the alpha eased
		// just above.
		if(spiderWebGlow != null && spiderWebGlow.GetComponent<Renderer>().enabled) {
			spiderWebGlow.GetComponent<Renderer>().material.mainTextureOffset += new Vector2(Time.deltaTime * 0.5f, 0);
			spiderWebGlow.GetComponent<Renderer>().material.color = new Color(iGlowColor.r, iGlowColor.g, iGlowColor.b, spiderWebGlow.GetComponent<Renderer>().material.color.a);
		}
	}
}
