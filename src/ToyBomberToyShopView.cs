/*
 * Runs the toy shop: a horizontal slider of toys that the player drags or taps to select, a
 * rotating showcase of the selected toy, and a buy button. Init must run first, because
 * PopulateItems reorders items by slot and caches the scene nodes that every later method indexes.
 * SelectItem plays one of three button animations based on ownership and coins. Update allows a
 * purchase only while the affordable-item animation plays, then deducts price * 100 coins and
 * records the unlock in ToyBomberSettings. Each frame Update handles close, buy and not-enough
 * input before UpdateItems and UpdateSlider; ShowView turns fog off and HideView restores it.
 */
using UnityEngine;

[System.Serializable]
public class ToyBomberToyShopView : GameStateBaseView {

	/// <summary>
	/// One shop entry: the serialized fields come from the inspector, and the non-serialized ones
	/// are filled by PopulateItems from scene children named after name.
	/// </summary>
	[System.Serializable]
	public class ToyShopItem {
		public string 		name;
		public int			price;
		public GameObject 	prefab;
		
		/// <summary>
		/// PopulateItems stores the item at this index, so slots must be distinct and within
		/// 0..items.Length-1.
		/// </summary>
		public int			slot;
	
		[System.NonSerialized]
		public Renderer		highlight;

		[System.NonSerialized]
		public GameObject	checkbox;

		[System.NonSerialized]
		public Transform	sliderNode;

		[System.NonSerialized]
		public Transform	showcaseNode;

		[System.NonSerialized]
		public Renderer		sliderButton;

		[System.NonSerialized]
		public GameObject	banner;

		/// <summary>
		/// When positive and the item has no banner, UpdateItems shows this number on the
		/// destruction banner.
		/// </summary>
		public int			destructionBonus;
	}

	public GameObject 		gui;
	public GameObject 		backgroundGUI;
	public GameObject 		guiCamera;
	public Camera			shopBackgroundCamera;

	public Renderer			closeButton;

	public Renderer			buyButton;
	public Renderer			buyButtonFlash;
	public Transform		buyButtonFlashNode;

	public GameObject 		slideCollider;
	public Transform		itemSlider;

	// Sound...
	public AudioSource 		toyPurchaseSoundSource;
	public AudioSource 		toyScrollSoundSource;
	public AudioSource 		notEnoughCoinsSoundSource;

	// Miscellaneous...
	public Light			light;
	public LabelViewSkinned candiesOwnedLabel;
	public LabelViewSkinned itemPriceLabel;

	public Shader vertexColorNoFogShader;

	// Destruciton banner
	public GameObject 		destructionBannerGO;
	public Renderer[] 		destructionBannerDoubleDigit;
	public Renderer[] 		destructionBannerSingleDigit;

	public ToyShopItem[] 	items;

	/// <summary>
	/// UpdateSlider clamps the slider's local x to these bounds; at 25 units per item, 410 reaches
	/// index 16.
	/// </summary>
	private const float		kMinSliderPosition = -5;
	private const float		kMaxSliderPosition = 410;
	
	private const float		kCameraSpeed = 5000;


	/// <summary>
	/// The mouse-ray x and the slider x recorded on press; a drag offsets the slider by the
	/// pointer's x change from this start.
	/// </summary>
	private float 			dragStartPosition;
	private float 			dragStartSliderPosition;
	
	/// <summary>
	/// Index into the slot-sorted items; it starts at 0, so the first ShowView selects slot 0.
	/// </summary>
	private int				selectedItem;
	/// <summary>
	/// isDraging turns on once the pointer moves more than 5 units while held. isSliderEnabled is
	/// set by the first press after ShowView, so a release with no press in the shop selects
	/// nothing.
	/// </summary>
	private bool			isDraging;
	private bool			isSliderEnabled;


	public override void Init(GameBaseView iGameBaseView) {
		base.Init(iGameBaseView);
		PopulateItems();
	}// Init
		
	public void ShowView() {
		gui.SetActive(true);
		backgroundGUI.SetActive(true);
		light.gameObject.SetActive(true);
		slideCollider.SetActive(true);

		isDraging = false;
		isSliderEnabled = false;

		// Setup animations...
		backgroundGUI.GetComponent<Animation>()["spin"].AddMixingTransform(backgroundGUI.transform.Find("ItemShowcase/ItemRotate"));
		backgroundGUI.GetComponent<Animation>()["itemBought"].AddMixingTransform(backgroundGUI.transform.Find("ItemShowcase/ButtonBackground"));
		backgroundGUI.GetComponent<Animation>()["itemNotBought"].AddMixingTransform(backgroundGUI.transform.Find("ItemShowcase/ButtonBackground"));
		backgroundGUI.GetComponent<Animation>()["buy"].AddMixingTransform(backgroundGUI.transform.Find("ItemShowcase/ButtonBackground"));
		// The mixing transforms limit spin to the ItemRotate subtree and the button clips to
		// ButtonBackground, and spin runs on layer 1, so the showcase keeps turning while the
		// button clips play.
		backgroundGUI.GetComponent<Animation>().Play("spin");
		backgroundGUI.GetComponent<Animation>()["spin"].layer = 1;
		
		// Refresh...
		SelectItem(selectedItem, true);
		// SelectItem was just forced with the current index, which replays the matching button
		// clip without the scroll sound.
		UpdateItems();

		// Activate camera...
		guiCamera.SetActive(true);

		// Log event
		SharedFunctions.LogFlurryEvent("TB_Enter_ToyShop");

		// Setup destruction bonus offset
		buyButton.material.mainTextureOffset = new Vector2(-0.5f, 0f);

		// The offset set above overrides SelectItem's value, so the button starts at -0.5 and
		// Update slides it toward the coin-based target.
		RenderSettings.fog = false;
	}// ShowView
	
	public void HideView() {
		gui.SetActive(false);
		backgroundGUI.SetActive(false);
		light.gameObject.SetActive(false);
		guiCamera.SetActive(false);

		slideCollider.SetActive(false);

		RenderSettings.fog = true;
	}
	
	public void Update() {

		// Raycast...
		Ray mouseRay = guiCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		// mouseRay is tested against the close button, and guiMouseRay against the buy button.
		Ray guiMouseRay = shopBackgroundCamera.ScreenPointToRay(Input.mousePosition);

		int candiesOwned = MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected()) ;

		// Dispatch UI events...
		if ((Input.GetMouseButtonDown(0) && closeButton.bounds.IntersectRay(mouseRay)) || 
			Input.GetKeyDown(KeyCode.Escape)) {

			// Closing hides the shop and enters the end-game state; the return skips the rest of
			// this frame's updates.
			HideView();
			gameBaseView.EnterState(GameBaseView.State.EndGame);

			// Play click sound...
			gameBaseView.mainController.guiClickSoundSource.Play();
			return;
		}

		// On the release that ends a drag isDraging is still set, since UpdateSlider clears it
		// later in the frame, so that release neither buys nor selects in UpdateItems.
		if(Input.GetMouseButtonUp(0) && !isDraging) {
			// Besides the gold check, buying requires itemEnoughCoins to be running, which
			// SelectItem plays only for a locked item whose price the coins cover.
			if(buyButton.bounds.IntersectRay(guiMouseRay) && backgroundGUI.GetComponent<Animation>().IsPlaying("itemEnoughCoins") &&
			   !ToyBomberSettings.IsToyUnlocked(items[selectedItem].name) && candiesOwned >= items[selectedItem].price) {
				// Flurry event
				SharedFunctions.LogFlurryEvent("TB_ToyShop_BuyToy");

				// Buy...
				ToyBomberSettings.SetToyUnlocked(items[selectedItem].name, true);
				backgroundGUI.GetComponent<Animation>().Play("buy");

				// Remove the coins...
				gameBaseView.mainController.SetCoinsCollected(gameBaseView.mainController.GetCoinsCollected() - (items[selectedItem].price * 100));
				// Recomputed so the offset target below uses the balance after payment.
				candiesOwned = MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected()) ;

				// Play sound...
				toyPurchaseSoundSource.Play();
			}
		}

		// Fires for a locked item the gold cannot cover; the red price text then fades back to
		// white through the Lerp below.
		if(Input.GetMouseButtonUp(0) && !isDraging) {
			if(buyButton.bounds.IntersectRay(guiMouseRay) &&
			   !ToyBomberSettings.IsToyUnlocked(items[selectedItem].name) && candiesOwned < items[selectedItem].price) {
				// Play sound...
				notEnoughCoinsSoundSource.Play();

				// Feedback...
				itemPriceLabel.skin.label.normal.textColor = Color.red;
			}
		} 

		// Update UI...
		buyButton.material.mainTextureOffset = new Vector2(	Mathf.Lerp(	buyButton.material.mainTextureOffset.x, 
		                                                               	Mathf.Clamp(((candiesOwned / (float) items[selectedItem].price) - 1) * 0.5f, -0.5f, 0), 
		                                               							Time.deltaTime * 6), 0);

		// The buy-button offset above eases at rate 6 toward (candies / price - 1) * 0.5, clamped
		// to -0.5..0. For a price of 40, 20 candies gives -0.25, 40 or more gives 0 and none gives
		// -0.5. The flash texture follows the negated x of buyButtonFlashNode and is drawn only
		// while itemEnoughCoins plays.
		buyButtonFlash.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(-buyButtonFlashNode.localPosition.x, 0.0f);
		buyButtonFlash.GetComponent<Renderer>().enabled = backgroundGUI.GetComponent<Animation>().IsPlaying("itemEnoughCoins");
	
		// The colour moves an eighth of a second's share toward white each second, so the red from
		// a failed purchase fades out quickly.
		itemPriceLabel.skin.label.normal.textColor = Color.Lerp(	itemPriceLabel.skin.label.normal.textColor, 
		                                                        	Color.white,
		                                                        	Time.deltaTime * 8);

		UpdateItems();
		UpdateSlider();

	}// Update

	/// <summary>
	/// Raycasts from the GUI camera into the physics scene. A press records the start, movement
	/// past 5 units starts a drag that moves the slider and selects by position, and otherwise the
	/// slider eases onto the selected item.
	/// </summary>
	void UpdateSlider() {
		// Raycast...
		Ray mouseRay = guiCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
			
		// On a miss the hit is left at its default, so point.x reads 0: a drag then holds the
		// slider where it is.
		bool isHit = Physics.Raycast(mouseRay, out hit);

		// Dispatch input events...
		if (Input.GetMouseButtonDown(0)) {

			// Start dragging...
			dragStartPosition = hit.point.x;
			dragStartSliderPosition = itemSlider.localPosition.x;

			isSliderEnabled = true;
		} 
				
		if(Input.GetMouseButton(0) && !isDraging && isSliderEnabled && isHit) {
			// The threshold is 5 units of hit x, so small jitter during a tap does not count as a
			// drag.
			if(Mathf.Abs(dragStartPosition - hit.point.x) > 5) {
				isDraging = true;
			}
		}
		
		if(Input.GetMouseButtonUp(0)) {
			isDraging = false;
		}	

		// Manage dragging...
		if(isDraging && isHit) {
			// The pointer's x travel is scaled by 1.1 when SharedFunctions.IsIPAD() is true.
			float dragFactor = (SharedFunctions.IsIPAD()) ? 1.1f : 1.0f;
			
			// Moving the pointer left lowers the slider x: a start slider of 50, a start hit of
			// 100 and a current hit of 80 give 50 - 20 = 30.
			itemSlider.localPosition = new Vector3(dragStartSliderPosition - (dragStartPosition - hit.point.x) * dragFactor, 
					itemSlider.localPosition.y, itemSlider.localPosition.z);

			// Items are 25 units apart: slider x 63 gives 2.52, which rounds to 3 and is then
			// clamped to a valid index.
			SelectItem(Mathf.Clamp(Mathf.RoundToInt(itemSlider.localPosition.x / 25), 0, items.Length - 1), false);
		}

		if(!isDraging) {
			// Without a drag, the slider eases at rate 10 toward the selected item's position,
			// selectedItem * 25.
			itemSlider.localPosition = new Vector3(	Mathf.Lerp(itemSlider.localPosition.x, selectedItem * 25, Time.deltaTime * 10), 
			                                       	itemSlider.localPosition.y, itemSlider.localPosition.z);
		}

		// Clamp slider to avoid out of bounds...
		itemSlider.localPosition = new Vector3(	Mathf.Clamp(itemSlider.localPosition.x, kMinSliderPosition, kMaxSliderPosition), 
		                                		itemSlider.localPosition.y, itemSlider.localPosition.z);
	}

	/// <summary>
	/// Draws the gold count on every GUI event; the price appears only while itemNotBought or
	/// itemEnoughCoins plays.
	/// </summary>
	public void OnGUI() {

		// Draw candies...
		candiesOwnedLabel.OnGUI(guiCamera.GetComponent<Camera>(), 
		                        MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected()).ToString());

		// Draw item price...
		if(backgroundGUI.GetComponent<Animation>().IsPlaying("itemNotBought") || 
		   	backgroundGUI.GetComponent<Animation>().IsPlaying("itemEnoughCoins")) {

			itemPriceLabel.OnGUI(shopBackgroundCamera, items[selectedItem].price.ToString());
		}

	}
		
	/// <summary>
	/// Counts items that are still locked and affordable: 25 gold against locked items priced 10,
	/// 20 and 50 gives 2.
	/// </summary>
	public int GetNumberOfNotifications() {
		int notifications = 0;

		foreach(ToyShopItem item in items) {
			if(!ToyBomberSettings.IsToyUnlocked(item.name) && 
				MainController.GetGoldCollected(gameBaseView.mainController.GetCoinsCollected()) >= item.price)
				notifications++;
		}

		return notifications;
	}

	
	private void PopulateItems() {
		// Sort all of the items by their slot assignments...
		ToyShopItem[] sortedItems = new ToyShopItem[items.Length];

		// Places each item at its slot index; a slot outside 0..Length-1 throws here.
		for(int itemIndex = 0; itemIndex < items.Length; ++itemIndex) {
			sortedItems[items[itemIndex].slot] = items[itemIndex];
		}
	
		items = sortedItems;

		// The Highlight, Checkbox, SliderNode, ItemRotate/Node and Button children named after
		// each item must exist, since they are used without null checks; only the banner is
		// optional.
		for(int itemIndex = 0; itemIndex < items.Length; ++itemIndex) {
			// Get sub-objects...
			items[itemIndex].highlight = itemSlider.Find("Highlight" + items[itemIndex].name).GetComponent<Renderer>();
			items[itemIndex].checkbox = itemSlider.Find("Checkbox" + items[itemIndex].name).gameObject;
			items[itemIndex].sliderNode = itemSlider.Find("SliderNode" + items[itemIndex].name);
			items[itemIndex].showcaseNode = backgroundGUI.transform.Find("ItemShowcase/ItemRotate/Node" + items[itemIndex].name);
			items[itemIndex].sliderButton = itemSlider.Find("Button" + items[itemIndex].name).GetComponent<Renderer>();

			if(gui.transform.Find("NodeCenterLeft/Banner" + items[itemIndex].name) != null)
				items[itemIndex].banner = gui.transform.Find("NodeCenterLeft/Banner" + items[itemIndex].name).gameObject;

			// Attach icons...
			GameObject temp = SharedFunctions.AttachPrefab(items[itemIndex].sliderNode, items[itemIndex].prefab);
			SharedFunctions.SetLayer(temp, LayerMask.NameToLayer("GUI"));
			// The slider icon copy must carry an Animation component; its autoplay is turned off.
			temp.GetComponent<Animation>().playAutomatically = false;

			// Attach showcase prefabs...
			temp = SharedFunctions.AttachPrefab(items[itemIndex].showcaseNode, items[itemIndex].prefab);
			// The showcase copy goes on the background layer, and its animation is stopped unless
			// its default clip is named idle.
			SharedFunctions.SetLayer(temp, LayerMask.NameToLayer("ToyBomberToyShopBackground"));
			
			// Stop any animation on the showcase object, we want to control it...
			if(temp.GetComponent<Animation>() != null) {
				if(temp.GetComponent<Animation>().clip == null || temp.GetComponent<Animation>().clip.name != "idle") {
					temp.GetComponent<Animation>().Stop();
					temp.GetComponent<Animation>().playAutomatically = false;
				}
			}
		}

		// Replace vertex color shaders
		foreach(Renderer r in itemSlider.GetComponentsInChildren<Renderer>()) {
			// Renderers under the slider and the showcase that use either vertex-colour shader are
			// switched to vertexColorNoFogShader.
			if(r.material.shader.name == "Custom/Mobile-Diffuse-VertexColor" ||
				r.material.shader.name == "Custom/Mobile-Diffuse-VertexColor-Fast")
				r.material.shader = vertexColorNoFogShader;
		}
		foreach(Renderer r in backgroundGUI.GetComponentsInChildren<Renderer>()) {
			if(r.material.shader.name == "Custom/Mobile-Diffuse-VertexColor" ||
				r.material.shader.name == "Custom/Mobile-Diffuse-VertexColor-Fast")
				r.material.shader = vertexColorNoFogShader;
		}
	}

	private void UpdateItems() {

		// Raycast...
		Ray mouseRay = guiCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

		// Hidden every frame and shown again below only when the selected item calls for it.
		destructionBannerGO.SetActive(false);

		// Each highlight blends from a fixed tint to white by its x distance from gui divided by
		// 20, clamped by Lerp: a distance of 0 gives the tint, 10 a half blend and 20 or more
		// white.
		for(int itemIndex = 0; itemIndex < items.Length; ++itemIndex) {

			// Simple highlight animation...
			items[itemIndex].highlight.material.color = 
				Color.Lerp(new Color(98f / 255f, 137f / 255f, 176f / 255f), Color.white,
				                     Mathf.Abs(-gui.transform.position.x + items[itemIndex].highlight.transform.position.x) / 20);

			// Update check buttons...
			items[itemIndex].checkbox.SetActive(ToyBomberSettings.IsToyUnlocked((items[itemIndex].name)));

			// Check for item selection...
			if (Input.GetMouseButtonUp(0) && !isDraging && isSliderEnabled) {
				// A tap counts only on release, outside a drag and after a press in the shop, when
				// the ray hits this item's button bounds.
				if(items[itemIndex].sliderButton.bounds.IntersectRay(mouseRay)) {
					SelectItem(itemIndex, false);
				}
			}

			// Hide IAP banners...
			if(items[itemIndex].banner != null) {
				items[itemIndex].banner.SetActive(false);
			}

			// Activate showcase model...
			items[itemIndex].showcaseNode.gameObject.SetActive(itemIndex == selectedItem);
		}

		// Update IAP banners...
		if(items[selectedItem].banner != null) {
			// The item's own banner takes precedence. Otherwise a positive destructionBonus shows
			// the destruction banner, using the single-digit renderers for 1 to 9 and the
			// double-digit ones from 10 up, and hiding the other set.
			items[selectedItem].banner.SetActive(true);
		} else if(items[selectedItem].destructionBonus > 0) {
			
			destructionBannerGO.SetActive(true);

			if(items[selectedItem].destructionBonus <= 9) {

				SharedFunctions.SplitDigit(items[selectedItem].destructionBonus, 
				                           destructionBannerSingleDigit, true, true);

				destructionBannerDoubleDigit[0].gameObject.SetActive(false);
				destructionBannerDoubleDigit[1].gameObject.SetActive(false);

			} else {
				
				SharedFunctions.SplitDigit(items[selectedItem].destructionBonus, 
				                           destructionBannerDoubleDigit, true, true);

				destructionBannerSingleDigit[0].gameObject.SetActive(false);
			}

		}
		
	}
	
	private void SelectItem(int iSelectedItem, bool iForceUpdate) {

		// A repeat of the current index is ignored unless forced, so dragging within one item
		// replays neither sound nor animation.
		if(selectedItem == iSelectedItem && !iForceUpdate) { return; }

		// Play scroll sound only after initial load...
		if(!iForceUpdate) {
			toyScrollSoundSource.Play();
		}

		selectedItem = iSelectedItem;

		// Owned items get itemBought, coins of at least price * 100 give itemEnoughCoins, and
		// anything else itemNotBought; the buy check in Update and the price label in OnGUI depend
		// on these clips.
		bool isItemUnlocked = ToyBomberSettings.IsToyUnlocked(items[selectedItem].name);

		// Animate menu...
		if(isItemUnlocked) {
			backgroundGUI.GetComponent<Animation>().Play("itemBought");
		} else if(gameBaseView.mainController.GetCoinsCollected() >= items[selectedItem].price * 100) {
			backgroundGUI.GetComponent<Animation>().Play("itemEnoughCoins"); 
		} else {
			backgroundGUI.GetComponent<Animation>().Play("itemNotBought");
		}

		// Set buy button to default...
		buyButton.material.mainTextureOffset = (gameBaseView.mainController.GetCoinsCollected() >= items[selectedItem].price * 100) ? 
													Vector2.zero : new Vector2(-0.5f, 0);
	}
}
