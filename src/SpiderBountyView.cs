/*
 * Runs a two-player, turn-based coin game on a spider web graph. The scene web is parsed into
 * SB_Node and SB_Link objects, and some links are randomly cut. Each turn the active player taps a
 * glowing neighbour node, which collects its coin and sends their spider walking there. Every node
 * a spider leaves is removed with its links, and nodes no spider can reach any more are removed in
 * a cascade. A spider with no move left falls; once both are falling, Winner compares gold and
 * EndGame awards coins. The state goes from None to InGame once the view transition ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class SpiderBountyView : GameBaseView {
	public GameObject webRoot;
	public GameObject coinPrefab;
	public Material coinPrefabBodyMaterial;
	public Material coinPrefabDigitsMaterial;
	public GameObject coinGlowPrefab;
	public GameObject background;
	public GameObject takeCoinPrefab;
	public GameObject linkBrokenEffectPrefab;
	public GameObject guiRoot;
	public GameObject guiTutorial;
	public GameObject spiderGreen;
	public GameObject spiderYellow;
	public GameObject greenHighlightGUI;
	public GameObject yellowHighlightGUI;
	public UnityEngine.UI.Text inGameGreenCoinsLabel;
	public UnityEngine.UI.Text inGameYellowCoinsLabel;
	public Color greenGlowColor;
	public Color yellowGlowColor;
	public Light greenSpiderLight;
	public Light yellowSpiderLight;
		
	// Game data.
	private SB_Node[] nodes;
	/// <summary>
	/// Candidate start nodes for each colour, resolved by name in InitWeb; RandomizeWeb picks one
	/// of each per game.
	/// </summary>
	private SB_Node[] startGreenNodes;
	private SB_Node[] startYellowNodes;
	private SB_Link[] links;
	private Transform spiderGreenRotationDummy;
	private Transform spiderYellowRotationDummy;
	public AudioSource takeCoinGreen;
	public AudioSource takeCoinYellow;
	public AudioSource backgroundAudioSource;
	public AudioSource greenSpiderIdleAudioSouce;
	public AudioSource greenSpiderRunAudioSouce;
	public AudioSource yellowSpiderIdleAudioSource;
	public AudioSource yellowSpiderRunAudioSouce;
	public AudioSource linkBrokenAudioSource;
	/// <summary>
	/// Rounds won since the view was shown; a tie credits both players.
	/// </summary>
	private int totalGreenScore = 0;
	private int totalYellowScore = 0;
	private float time;
	private int greenGold;
	private int yellowGold;
	/// <summary>
	/// A spider is idle when its current node equals its destination; a different destination makes
	/// UpdateSpider walk it there.
	/// </summary>
	private SB_Node currentGreenNode;
	private SB_Node currentYellowNode;
	private SB_Node destinationGreenNode;
	private SB_Node destinationYellowNode;
	/// <summary>
	/// Flipped by UpdateSpider on arrival and by OnSpiderFall, and also by Reset, so each new game
	/// starts with the other player.
	/// </summary>
	private bool isGreenPlayerTurn = true;
	
	public GameWinnerBaseView gameWinnerView;
	public TwoPlayerGameEndGameView gameEndGameView;
		
	// Called once.
	protected override void internalInit() {
		base.internalInit();
		
		InitWeb();
		
		// Get spider rotation dummies.
		spiderGreenRotationDummy = spiderGreen.transform.Find("SpiderRotationDummy");
		spiderYellowRotationDummy = spiderYellow.transform.Find("SpiderRotationDummy");
		// Slow down background animation.
		background.GetComponent<Animation>()["Idle"].speed = 0.07f;
		// Randomize which player goes first (green or yellow).
		isGreenPlayerTurn = Random.value <= 0.5f;
		// Disable gui elements in init.
		guiTutorial.SetActive(false);
		gameWinnerView.Init(this);
		gameEndGameView.Init(this);
	}
	
	// Called every time I'm going to show this view.
	protected override void internalShowView() {
		base.internalShowView();
		
		// Activate stuff.
		webRoot.SetActive(true);
		spiderGreen.SetActive(true);
		spiderYellow.SetActive(true);
		greenSpiderLight.gameObject.SetActive(true);
		yellowSpiderLight.gameObject.SetActive(true);
		guiRoot.SetActive(true);
		background.SetActive(true);
		guiTutorial.SetActive(IsTutorialEnabled(GetGameName()));
		backgroundAudioSource.Play();
		
		// Reset flips the turn, so the random first player chosen in init is inverted before play;
		// the outcome is still random.
		Reset();
		
		// Set specific screen orientation.
		Screen.orientation = ScreenOrientation.Portrait;
		
		// Reset scores.
		this.totalGreenScore = 0;
		this.totalYellowScore = 0;
		// Start directly in-game.
		EnterState(State.None);
	}
	
	// Called every time I'm going to hide this view.
	protected override void internalHideView() {
		base.internalHideView();
		
		// Deactivate stuff.
		webRoot.SetActive(false);
		spiderGreen.SetActive(false);
		spiderYellow.SetActive(false);
		greenSpiderLight.gameObject.SetActive(false);
		yellowSpiderLight.gameObject.SetActive(false);
		background.SetActive(false);
		guiRoot.SetActive(false);
		greenHighlightGUI.SetActive(false);
		yellowHighlightGUI.SetActive(false);
		backgroundAudioSource.Stop();
		greenSpiderIdleAudioSouce.Stop();
		yellowSpiderIdleAudioSource.Stop();
		yellowSpiderRunAudioSouce.Stop();
		greenSpiderRunAudioSouce.Stop();
		
		gameWinnerView.HideView();
		gameEndGameView.HideView();
	}
	
	protected override void internalUpdate() {
		base.internalUpdate();
		
		// Enter in game once the view transition is over.
		if(this.state == State.None && !mainController.IsInTransition()) {
			EnterState(State.InGame);
		}
	}

	// Should be implemented in your concrete class.
	public override string GetGameName() {
		return "SpiderBounty";
	}
	// Should be implemented in your concrete class.
	public override string GetGameNameShort() {
		return "SB";
	}
	
	protected override void internalEnterState(State iState) {
		switch(iState) {
			case State.Intro:
				Reset ();
				break;
			case State.InGame:
				guiRoot.SetActive(true);
				guiTutorial.SetActive(IsTutorialEnabled(GetGameName()));
				appQuitButton.SetActive(true);
				SharedFunctions.SetAlpha(appQuitButtonRenderer, 0.5f);
				ResetAppQuitButton();
				time = 0f;
				SharedFunctions.LogFlurryEvent("SB_Enter_InGame");
				break;
			case State.Winner:
				// Both checks use >=, so a tie such as 7 against 7 gives each player a point, and
				// ShowView receives true for both sides.
				if(greenGold >= yellowGold) {
					totalGreenScore += 1;
				}
				if(yellowGold >= greenGold) {
					totalYellowScore += 1;
				}
				DisableTutorial(GetGameName ());
				gameWinnerView.ShowView(greenGold >= yellowGold, yellowGold >= greenGold, gameEndGameView.bottomBackgroundColor, gameEndGameView.topBackgroundColor);
				guiRoot.SetActive(false);
				appQuitButton.SetActive(false);
				break;
			case State.EndGame:
				// Both players' gold goes into a single award.
				mainController.GiveCoins(greenGold + yellowGold);
				gameEndGameView.ShowView(greenGold >= yellowGold, yellowGold >= greenGold);
				SharedFunctions.LogFlurryEvent("SB_Enter_EndGame", "Time",	Mathf.RoundToInt(time).ToString());
				break;
		}
	}
	
	protected override void internalOnGUI() {
		switch(state) {
		case State.Winner:
			break;
		case State.EndGame:
			gameEndGameView.OnGUI();
			break;
		}
	}

	// Should be implemented in your concrete class.
	protected override void internalUpdateState() {
		// Computed every frame, but only the EndGame branch uses it.
		Ray tempRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		switch(state) {
			case State.Intro:
				EnterState(State.InGame);
				break;
			case State.InGame:
				time += Time.deltaTime;
				// Update web.
				UpdateWeb();
				// Update player interaction.
				UpdatePlayerInteraction();
				// Update spider positions and states alternatively.
				if(this.isGreenPlayerTurn) {
					UpdateSpider(spiderGreen, spiderYellow, ref currentGreenNode, destinationGreenNode, greenSpiderIdleAudioSouce, greenSpiderRunAudioSouce);
				}
				else {
					UpdateSpider(spiderYellow, spiderGreen, ref currentYellowNode, destinationYellowNode, yellowSpiderIdleAudioSource, yellowSpiderRunAudioSouce);
				}
				greenSpiderLight.intensity = Mathf.Lerp(greenSpiderLight.intensity, isGreenPlayerTurn ? 1 : 0, Time.deltaTime * 10);
				yellowSpiderLight.intensity = Mathf.Lerp(yellowSpiderLight.intensity, isGreenPlayerTurn ? 0 : 1, Time.deltaTime * 10);
				// Update in-game gui.
				UpdateInGameGUI();
				// Check game win.
				if(spiderYellow.GetComponent<Animation>().IsPlaying("Fall") && spiderGreen.GetComponent<Animation>().IsPlaying("Fall")) {
					// The round ends only when both spiders are playing their fall animation at
					// the same time.
					EnterState(State.Winner);
				}
				ProcessAppQuitButton();
				break;
			case State.Winner:
				// Check for winner spider animation finished.
				if(spiderGreen.activeSelf && spiderGreen.GetComponent<Animation>().IsPlaying("Fall") && spiderGreen.GetComponent<Animation>()["Fall"].normalizedTime >= 1) {
					spiderGreen.SetActive(false);
				}
				if(spiderYellow.activeSelf && spiderYellow.GetComponent<Animation>().IsPlaying("Fall") && spiderYellow.GetComponent<Animation>()["Fall"].normalizedTime >= 1) {
					spiderYellow.SetActive(false);
				}
				gameWinnerView.Update();
				break;
			case State.EndGame:
				gameEndGameView.Update(tempRay, totalGreenScore, totalYellowScore);
				break;
		}
	}
	
	/// <summary>
	/// Builds the graph from the names of children under webRoot. Each CoinsRoot child becomes a
	/// node, and each start child names its node after its first five characters are removed. Each
	/// SpiderWebRoot child name is split into the names of the two nodes it joins.
	/// </summary>
	private void InitWeb() {
		// Get transforms.
		Transform coinsRoot = webRoot.transform.Find("CoinsRoot");
		Transform startNodesGreen = webRoot.transform.Find("StartGreen");
		Transform startNodesYellow = webRoot.transform.Find("StartYellow");
		Transform linksRoot = webRoot.transform.Find("SpiderWebRoot");
		// Create arrays.
		nodes = new SB_Node[coinsRoot.childCount];
		links = new SB_Link[linksRoot.childCount];
		startGreenNodes = new SB_Node[startNodesGreen.childCount];
		startYellowNodes = new SB_Node[startNodesYellow.childCount];
		
		// Iterate the web, initializing variables.
		for(int i = 0; i < coinsRoot.childCount; i++) {
			Transform child = coinsRoot.GetChild(i);
			nodes[i] = new SB_Node(child.name, child, coinPrefab, coinPrefabBodyMaterial, coinPrefabDigitsMaterial, coinGlowPrefab);
		}
		for(int i = 0; i < startNodesGreen.childCount; i++) {
			startGreenNodes[i] = GetNode(startNodesGreen.GetChild(i).name.Remove(0, 5));
		}
		for(int i = 0; i < startNodesYellow.childCount; i++) {
			startYellowNodes[i] = GetNode(startNodesYellow.GetChild(i).name.Remove(0, 5));
		}
		for(int i = 0; i < linksRoot.childCount; i++) {
			Transform link = linksRoot.GetChild(i);
			string nameA = string.Empty;
			string nameB = string.Empty;
			// Splits link names by length: 2 characters give two one-character names, and 4 give
			// two two-character names. With 3 characters, a middle '1' or '2' ends a two-character
			// first name, so "a1b" gives "a1" and "b", while "ab1" gives "a" and "b1".
			if(link.name.Length == 2) {
				nameA = link.name[0].ToString();
				nameB = link.name[1].ToString();
			}
			else if(link.name.Length == 3) {
				if(link.name[1] == '1' || link.name[1] == '2') {
					nameA = link.name[0].ToString() + link.name[1].ToString();
					nameB = link.name[2].ToString();
				}
				else {
					nameA = link.name[0].ToString();
					nameB = link.name[1].ToString() + link.name[2].ToString();
				}
			}
			else if(link.name.Length == 4) {
				nameA = link.name[0].ToString() + link.name[1].ToString();
				nameB = link.name[2].ToString() + link.name[3].ToString();
			}
			// Equal names make a one-node link with no glow. Otherwise the strand needs a child
			// named "Glow" followed by its own name.
			if(nameA == nameB) {
				links[i] = new SB_Link(GetNode(nameA), link.gameObject);
			}
			else {
				links[i] = new SB_Link(GetNode(nameA), GetNode(nameB), link.gameObject, link.Find("Glow" + link.name).GetComponent<Renderer>());
			}
		}
	}
	
	/// <summary>
	/// Linear search by name; returns null when no node matches.
	/// </summary>
	public SB_Node GetNode(string iName) {
		for(int i = 0; i < nodes.Length; i++) {
			if(iName == nodes[i].GetName()) {
				return nodes[i];
			}
		}
		return null;
	}
	
	protected override void internalLateUpdate() {
		// Fix coins rotation.
		foreach(SB_Node node in nodes) {
			node.LateUpdate();
		}
		// After animation each frame, pins both rotation dummies to a -35 degree tilt and zero
		// local offset, so animation cannot move them.
		spiderGreenRotationDummy.localRotation = Quaternion.Euler(-35, 0, 0);
		spiderYellowRotationDummy.localRotation = Quaternion.Euler(-35, 0, 0);
		spiderGreenRotationDummy.localPosition = spiderYellowRotationDummy.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Restores every link and node, returns both spiders to idle, clears this game's gold and
	/// timer, then randomizes the web and places the spiders on their start nodes.
	/// </summary>
	private void Reset() {
		// Reset web web elements.
		foreach(SB_Link link in links) {
			link.Reset();
		}
		foreach(SB_Node node in nodes) {
			node.Reset();
		}
		// Return spiders to the main view.
		spiderGreen.SetActive(true);
		spiderYellow.SetActive(true);
		greenHighlightGUI.SetActive(false);
		yellowHighlightGUI.SetActive(false);
		spiderGreen.GetComponent<Animation>().Play("Idle");
		spiderYellow.GetComponent<Animation>().Play("Idle");
		greenSpiderIdleAudioSouce.Play();
		yellowSpiderIdleAudioSource.Play();
		
		greenGold = 0;
		yellowGold = 0;
		time = 0;
		inGameGreenCoinsLabel.text = inGameYellowCoinsLabel.text = "0";
		
		// Must follow the link and node resets, because the node resets clear start flags and link
		// cutting assumes a full web.
		RandomizeWeb ();
		// Reset current nodes.
		spiderGreen.transform.position = currentGreenNode.GetPosition();
		spiderYellow.transform.position = currentYellowNode.GetPosition();
		// Each spider starts facing the other's side: green up the board, yellow down it.
		spiderGreen.transform.rotation = Quaternion.Euler(0, 0, 180);
		spiderYellow.transform.rotation = Quaternion.Euler(0, 0, 0);
		
		// Prepare next game for the other player.
		isGreenPlayerTurn = !isGreenPlayerTurn;
	}
	
	/// <summary>
	/// Collects the far end of every active two-node link that touches the node; the list is
	/// rebuilt on each call.
	/// </summary>
	private ArrayList GetAvailableDestinations(SB_Node iNode) {
		ArrayList results = new ArrayList();
		for(int i = 0; i < links.Length; i++) {
			if(links[i].IsActive() && links[i].IsTransitional()) {
				if(links[i].GetNodeA() == iNode) {
					results.Add(links[i].GetNodeB());
				}
				else if(links[i].GetNodeB() == iNode) {
					results.Add(links[i].GetNodeA());
				}
			}
		}
		return results;
	}
	
	/// <summary>
	/// Depth-first search over active links with an explicit stack. The top node pushes its first
	/// unvisited neighbour, or is popped when none remain. Returns true as soon as the destination
	/// is on top, including at once when start equals destination.
	/// </summary>
	private bool ExistPath(SB_Node iStart, SB_Node iDestination) {
		ArrayList visited = new ArrayList();
		ArrayList stack = new ArrayList();
		visited.Add(iStart);
		stack.Add(iStart);
		while(stack.Count > 0) {
			SB_Node cur = stack[stack.Count - 1] as SB_Node;
			if(cur == iDestination) {
				return true;
			}
			ArrayList checkNeighbours = GetAvailableDestinations(cur);
			// Removes visited neighbours one at a time, setting i to -1 so the loop's increment
			// restarts the scan at 0 after indices shift.
			for(int i = 0; i < checkNeighbours.Count; i++) {
				if(visited.Contains(checkNeighbours[i])) {
					checkNeighbours.RemoveAt(i);
					i = -1;
				}
			}
			if(checkNeighbours.Count > 0) {
				visited.Add(checkNeighbours[0]);
				stack.Add(checkNeighbours[0]);
			}
			else {
				// Remove drops the first match; cur appears only once because a node is pushed
				// only when it is unvisited.
				stack.Remove(cur);
			}
		}
		return false;
	}
	
	private void RandomizeWeb() {
		// Set start nodes.
		currentGreenNode = destinationGreenNode = startGreenNodes[Random.Range(0, startGreenNodes.Length)];
		currentYellowNode = destinationYellowNode = startYellowNodes[Random.Range(0, startYellowNodes.Length)];
		currentGreenNode.SetIsStartNode(true);
		currentYellowNode.SetIsStartNode(true);
		
		// Inactivate some links.
		for(int i = 0; i < links.Length; i++) {
			// Each link has a 40% chance of being cut, subject to CanLinkBeDisabled. Links are
			// tried in array order, so earlier cuts lower the neighbour counts that later links
			// see.
			if(Random.value <= 0.4f && CanLinkBeDisabled(links[i])) {
				links[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// A link may be cut only if both ends have more than two neighbours, counted with the link
	/// still active, so an end with 3 keeps 2. Both ends must also stay reachable from both
	/// spiders' nodes without it. The link is switched off only to test paths and is restored
	/// before returning.
	/// </summary>
	private bool CanLinkBeDisabled(SB_Link iLink) {
		if(!iLink.IsActive() || !iLink.IsTransitional()) {
			return false;
		}
		SB_Node nodeA = iLink.GetNodeA();
		SB_Node nodeB = iLink.GetNodeB();
		// Check if nodes A/B have more than two outgoing links.
		if(GetAvailableDestinations(nodeA).Count <= 2 || GetAvailableDestinations(nodeB).Count <= 2) {
			return false;
		}
		// Check if there is still a path between the current spiders and nodes A/B even after removing this link.
		iLink.SetActive(false);
		if(!ExistPath(currentGreenNode, nodeA) || !ExistPath(currentYellowNode, nodeA) || !ExistPath(currentGreenNode, nodeB) || !ExistPath(currentYellowNode, nodeB)) {
			iLink.SetActive(true);
			return false;
		}
		iLink.SetActive(true);
		return true;
	}
	
	/// <summary>
	/// Hides the node and cuts each active link that touches it, spawning a break effect at the
	/// strand's midpoint. The other end of each cut link is then checked, and an end that no spider
	/// can reach is removed by recursion, so cut-off pieces of web disappear in a cascade.
	/// </summary>
	private void RemoveNode(SB_Node iNode) {
		iNode.SetActive(false);
		for(int i = 0; i < links.Length; i++) {
			if(links[i].IsActive() && links[i].HasNode(iNode)) {
				// The link is cut before its other end is tested, so ExistPath no longer walks
				// through it.
				links[i].SetActive(false);
				GameObject effect = (GameObject)Object.Instantiate(linkBrokenEffectPrefab, (links[i].GetNodeA().GetPosition() + links[i].GetNodeB().GetPosition()) / 2, Quaternion.identity);
				Object.Destroy(effect, 2);
				// Only one break sound plays at a time, even when one call breaks several strands.
				if(!linkBrokenAudioSource.isPlaying) {
					linkBrokenAudioSource.Play();
				}
				// A one-node link has this node at both ends, so no neighbour is considered.
				if(links[i].GetNodeA() != iNode) {
					ConsiderForRemoval(links[i].GetNodeA());
				}
				else if(links[i].GetNodeB() != iNode) {
					ConsiderForRemoval(links[i].GetNodeB());
				}
			}
		}
	}
	
	private void ConsiderForRemoval(SB_Node iNode) {
		// A node is kept if either spider's current node can still reach it.
		if(!ExistPath(currentGreenNode, iNode) && !ExistPath(currentYellowNode, iNode)) {
			RemoveNode(iNode);
		}
	}
	
	/// <summary>
	/// Glows only while the active spider is idle. It lights links that touch its node but not the
	/// other spider's node, and neighbour nodes other than the other spider's node. Node.Update
	/// also enables colliders on just those nodes, making them the only tap targets.
	/// </summary>
	private void UpdateWeb() {
		SB_Node currentNode = isGreenPlayerTurn ? currentGreenNode : currentYellowNode;
		SB_Node destinationNode = isGreenPlayerTurn ? destinationGreenNode : destinationYellowNode;
		SB_Node otherCurrentNode = !isGreenPlayerTurn ? currentGreenNode : currentYellowNode;
		ArrayList destinations = GetAvailableDestinations(currentNode);
		foreach(SB_Link link in links) {
			if(link.IsActive()) {
				link.Update(currentNode == destinationNode && link.HasNode(currentNode) && !link.HasNode(otherCurrentNode), isGreenPlayerTurn ? greenGlowColor : yellowGlowColor);
			}
		}
		foreach(SB_Node node in nodes) {
			if(node.IsActive()) {
				node.Update(currentNode == destinationNode && node != otherCurrentNode && destinations.Contains(node), isGreenPlayerTurn ? greenGlowColor : yellowGlowColor);
			}
		}
	}
	
	private void UpdatePlayerInteraction() {
		// Check if web is moving.
		if(Input.GetMouseButton(0) && currentGreenNode == destinationGreenNode && currentYellowNode == destinationYellowNode) {
			// Shoot ray.
			Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit)) {
				// Hits on the collider named "AppClose" are ignored; any other hit is looked up as
				// a node by its GameObject name.
				if (hit.collider.name != "AppClose"){
					// Get hit node.
					if(isGreenPlayerTurn) {
						// The coin is collected when the node is tapped, not on arrival. The new
						// destination starts the walk, and the idle check above blocks further
						// picks until the spider arrives.
						destinationGreenNode = GetNode(hit.collider.gameObject.name);
						greenGold += destinationGreenNode.OnCollectCoin();
						GameObject effect = (GameObject)Object.Instantiate(takeCoinPrefab, destinationGreenNode.GetPosition(), Quaternion.identity);
						Object.Destroy(effect, 2);
						takeCoinGreen.Play();
					}
					else {
						destinationYellowNode = GetNode(hit.collider.gameObject.name);
						yellowGold += destinationYellowNode.OnCollectCoin();
						GameObject effect = (GameObject)Object.Instantiate(takeCoinPrefab, destinationYellowNode.GetPosition(), Quaternion.identity);
						Object.Destroy(effect, 2);
						takeCoinYellow.Play();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Drives the active spider. While idle it checks whether any move exists. While a destination
	/// is pending it walks there at 10 units per second, facing along its path. The current node is
	/// passed by ref, so arrival updates the caller's field.
	/// </summary>
	private void UpdateSpider(GameObject iSpider, GameObject iOtherSpider, ref SB_Node iCurrentNode, SB_Node iDestinationNode, AudioSource iSpiderIdleSound, AudioSource iSpiderRunAudioSource) {
		if(!iSpider.activeSelf) {
			return;
		}
		// Check if spider has reached destination node or spider is falling.
		if(iCurrentNode == iDestinationNode || iSpider.GetComponent<Animation>().IsPlaying("Fall")) {
			// Check available destinations.
			if(GetAvailableDestinations(iCurrentNode).Count <= 0 || (GetAvailableDestinations(iCurrentNode).Count == 1 && (GetAvailableDestinations(iCurrentNode)[0] as SB_Node).GetPosition() == iOtherSpider.transform.position)) {
				// A spider falls when it has no neighbours, or when its only neighbour holds the
				// other spider. This guard keeps the fall from restarting every frame.
				if(!iSpider.GetComponent<Animation>().IsPlaying("Fall")) {
					OnSpiderFall(iSpider, iOtherSpider, iCurrentNode, iSpiderIdleSound, iSpiderRunAudioSource);
				}
			}
			// Check for end of spider falling animation.
			if(iSpider.GetComponent<Animation>().IsPlaying("Fall") && iSpider.GetComponent<Animation>()["Fall"].normalizedTime >= 1) {
				// An inactive spider returns at the top of this method, so no further updates run
				// for it.
				iSpider.SetActive(false);
			}
		}
		// Otherwise, spider is moving.
		else {
			// Smoothly go to destination node.
			iSpider.transform.position = Vector3.MoveTowards(iSpider.transform.position, iDestinationNode.GetPosition(), Time.deltaTime * 10);
			// Angle from straight down to the remaining path, signed by the z of the cross
			// product. For a path along +x, the cross z is -1, so the angle stays +90.
			Vector3 axis = iDestinationNode.GetPosition() - iSpider.transform.position;
			float angle = Vector3.Angle(axis.normalized, new Vector3(0, -1, 0).normalized);
			if(Vector3.Cross(axis.normalized, new Vector3(0, -1, 0).normalized).z > 0) {
				angle = -angle;
			}
			iSpider.transform.rotation = Quaternion.Euler(0, 0, angle);
			// Update spider animation.
			if(iSpider.GetComponent<Animation>().IsPlaying("Idle")) {
				iSpider.GetComponent<Animation>().Play("Walk");
				iSpiderIdleSound.Stop();
				iSpiderRunAudioSource.Play();
			}
			// Check if spider has reached destination node.
			if(Vector3.Distance(iSpider.transform.position, iDestinationNode.GetPosition()) < 0.5f) {
				SB_Node previousNode = iCurrentNode;
				// Switch to idle animation.
				iSpider.transform.position = iDestinationNode.GetPosition();
				iCurrentNode = iDestinationNode;
				iSpider.GetComponent<Animation>().Play("Idle");
				iSpiderIdleSound.Play();
				iSpiderRunAudioSource.Stop();
				// The node just left is removed before the new node's moves are counted; this cuts
				// its links and may cascade to unreachable nodes.
				RemoveNode(previousNode);
				// Check if new current node has any transitions.
				if(GetAvailableDestinations(iCurrentNode).Count <= 0) {
					// Switch to fall animation and remove node from web graph.
					OnSpiderFall(iSpider, iOtherSpider, iCurrentNode, iSpiderIdleSound, iSpiderRunAudioSource);
				}
				// Switch to other player if other spider hasn't died already.
				else if(!iOtherSpider.GetComponent<Animation>().IsPlaying("Fall")) {
					// The turn stays with this spider if the other one is already falling, so the
					// survivor keeps moving alone.
					isGreenPlayerTurn = !isGreenPlayerTurn;
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the fall and removes the node under the spider so its links break. It then silences
	/// the spider and passes the turn.
	/// </summary>
	private void OnSpiderFall(GameObject iSpider, GameObject iOtherSpider, SB_Node iCurrentNode, AudioSource iSpiderIdleSound, AudioSource iSpiderRunAudioSource) {
		iSpider.GetComponent<Animation>().Play("Fall");
		RemoveNode(iCurrentNode);
		iSpiderIdleSound.Stop();
		iSpiderRunAudioSource.Stop();
		// Move turn to other player.
		isGreenPlayerTurn = !isGreenPlayerTurn;
	}
	
	private void UpdateInGameGUI() {
		// Highlights the leader, or both on a tie, but neither while the leading total is zero.
		greenHighlightGUI.SetActive(greenGold >= yellowGold && greenGold > 0);
		yellowHighlightGUI.SetActive(yellowGold >= greenGold && yellowGold > 0);
		inGameGreenCoinsLabel.text = greenGold.ToString();
		inGameYellowCoinsLabel.text = yellowGold.ToString();
	}
		
	/*** GameBaseView ***/
	public override void OnEndGameOutroComplete() {
		gameEndGameView.OnEndGameOutroComplete();
	}
	
	public override void OnEndGameIntroComplete() {
		gameEndGameView.OnEndGameIntroComplete();
	}
}
