/*
 * Runs the end-of-match screen, which shows a random reward model picked by the stars earned, the
 * star row, an animated coin count and the match timer. ShowView spawns the item and either sets
 * up the full intro or, when returning from the shop, shows the item right away. Update then
 * counts coins up during the animator's "intro" state and reveals the item near its end. HideView
 * and OnEnterShop destroy the spawned item and turn off its light and sound.
 */
using UnityEngine;

[System.Serializable]
public class PritaVanEndGameView : GameEndGameBaseView
{
    /// <summary>
    /// A reward model paired with the clip played when it appears.
    /// </summary>
    [System.Serializable]
    public class Item
    {
        public GameObject model;
        public AudioClip sound;
    }
    //
    public AudioSource endGameSoundSource;
    /// <summary>
    /// Plays the sound of the spawned item; SpawnItem sets its clip.
    /// </summary>
    public AudioSource endGameItemSoundSource;
    public AudioSource gainGoldSoundSource;
    public ParticleSystem[] gainGoldParticles;
    public Renderer[] stars;
    public ParticleSystem[] particles;
    public Renderer[] coinsDiggits;
    public Item[] level0Items;
    public Item[] level1Items;
    public Item[] level2Items;
    public Item[] level3Items;
    public Item[] level4Items;
    public Item[] level5Items;
    public Renderer[] endGameTimerDigits;
    public Renderer coinsProgressBar;
    public Transform itemNode;
    public GameObject circleRoot;
    //
    private GameObject item;
    /// <summary>
    /// This light is on only while a spawned item is shown.
    /// </summary>
    public Light itemsLight;
    public Light hatLight;
    /// <summary>
    /// Coin total before the match; it is the starting point of the count-up.
    /// </summary>
    private int coinsBefore;
    public Texture2D starEnabled;
    public Texture2D starDisabled;
    /// <summary>
    /// The coin count currently shown, as a float so it can ease smoothly. Gold and silver values
    /// for display are derived from its rounded value.
    /// </summary>
    private float coinsToDisplay;
    
    //---------------------------------------------------------------------------
    // Main
    //---------------------------------------------------------------------------
    public void Init(GameBaseView iGameBaseView)
    {
        // Only forwards to the base initialisation.
        base.Init(iGameBaseView);
    }

    protected override void OnFadeInComplete()
    {
        base.OnFadeInComplete();
    }
    
    /// <summary>
    /// Each frame it passes a pointer ray to the base view, reveals the hidden item late in the
    /// intro and animates the coin count. It then refreshes the gold digits, the timer digits and
    /// the silver bar.
    /// </summary>
    public void Update()
    {
        //
        Ray ray = gameBaseView.mainCamera.ScreenPointToRay(Input.mousePosition);
        base.Update(ray);
        //update item + hat visibility
        if ((item != null) && (!item.activeSelf))
        {
            // The item appears once the intro passes 88% of its normalized time, and the hat light
            // is swapped for the items light. The check needs the item to exist and be hidden, so
            // it fires only once per spawn.
            if (endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("intro"))
            {
                if (endGameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.88f)
                {
                    item.SetActive(true);
                    hatLight.gameObject.SetActive(false);
                    itemsLight.gameObject.SetActive(true);
                    endGameItemSoundSource.Play();
                }
            }
        }
        //update coin counter
        if ((gameBaseView.mainController.GetCoinsCollected() != Mathf.RoundToInt(coinsToDisplay)) && (endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("intro")))
        {
            // The gold value is computed before and after the step, so the sound and particles
            // fire only on frames where the displayed gold goes up.
            int coinsGoldBefore = MainController.GetGoldCollected(Mathf.RoundToInt(coinsToDisplay));
            // The count runs over the intro from normalized time 0.28 to 0.55. At 0.415 the factor
            // is 0.5, so the display sits halfway between the old and new totals.
            coinsToDisplay = Mathf.Lerp(coinsBefore, gameBaseView.mainController.GetCoinsCollected(), Mathf.Clamp((endGameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime-0.28f)/0.27f, 0f, 1f));
            if (MainController.GetGoldCollected(Mathf.RoundToInt(coinsToDisplay)) > coinsGoldBefore)
            {
                gainGoldSoundSource.Play();
                foreach (ParticleSystem gainGoldParticlesObject in gainGoldParticles)
                {
                    gainGoldParticlesObject.Play();
                }    
            }
        }
        else
        {
            // Outside the intro, or once the count has caught up, the display jumps straight to
            // the collected total.
            coinsToDisplay = gameBaseView.mainController.GetCoinsCollected();
        }
        SharedFunctions.SplitDigit(MainController.GetGoldCollected(Mathf.RoundToInt(coinsToDisplay)), coinsDiggits);
        SharedFunctions.SplitDigit(Mathf.RoundToInt(gameBaseView.mainController.pritaVanView.GetInitialMatchTime()), endGameTimerDigits, true);
        // The silver part of the displayed coins, divided by 100 and scaled by -0.5, scrolls the
        // progress bar texture.
        coinsProgressBar.material.mainTextureOffset = new Vector2(0f, MainController.GetSilverCollected(Mathf.RoundToInt(coinsToDisplay))/100f*-0.5f);
    }

    //---------------------------------------------------------------------------
    // Methods
    //---------------------------------------------------------------------------
    public void ResetView()
    {
    }

    /// <summary>
    /// Spawns an item and then sets up either the return-from-shop state or the full intro. The
    /// last line always sets shop visibility, replacing the value set in the shop branch.
    /// </summary>
    public void ShowView(int iCoinsBefore, int iStarsEarned)
    {
        ShowView();
        // Stars 0 to 4 choose matching item lists; any other count, including 5 or more or a
        // negative number, uses level5Items.
        if (iStarsEarned == 0)
        {
            SpawnItem(level0Items);
        }
        else if (iStarsEarned == 1)
        {
            SpawnItem(level1Items);
        }
        else if (iStarsEarned == 2)
        {
            SpawnItem(level2Items);
        }
        else if (iStarsEarned == 3)
        {
            SpawnItem(level3Items);
        }
        else if (iStarsEarned == 4)
        {
            SpawnItem(level4Items);
        }
        else
        {
            SpawnItem(level5Items);
        }
        circleRoot.SetActive(true);
        // Coming back from the shop shows the item straight away, with no star, particle or coin
        // animation.
        if (gameBaseView.GetPreviousState() == GameBaseView.State.Shop)
        {
            itemsLight.gameObject.SetActive(true);
            endGameItemSoundSource.Play();
            shopRoot.SetActive(true);
        }
        else
        {
            // The count-up starts at the old coin total; stars below the earned count get the
            // enabled texture.
            coinsToDisplay = coinsBefore = iCoinsBefore;
            for (int i = 0;i < stars.Length;i++)
            {
                stars[i].material.mainTexture = (i < iStarsEarned) ? starEnabled : starDisabled;
            }
            foreach (ParticleSystem particle in particles)
            {
                particle.Play();
            }
            // The item stays hidden until Update sees the intro pass 88%.
            item.SetActive(false);
            endGameSoundSource.Play();
        }
        SharedFunctions.SplitDigit(Mathf.RoundToInt(gameBaseView.mainController.pritaVanView.GetInitialMatchTime()), endGameTimerDigits, true);
        // The shop is offered only when the initial match time is under 90 seconds.
        shopRoot.SetActive((gameBaseView.mainController.pritaVanView.GetInitialMatchTime() < 90f));
    }

    /// <summary>
    /// Destroys the spawned item so the next ShowView can spawn a new one, and silences its sound.
    /// </summary>
    public override void HideView()
    {
        base.HideView();
        if (item != null)
        {
            Object.Destroy(item);
            item = null;
        }
        itemsLight.gameObject.SetActive(false);
        endGameItemSoundSource.Stop();
    }

    private void SpawnItem(Item[] iItems)
    {
        // The items array must not be empty.
        int rnd = Random.Range(0, iItems.Length);
        // The integer overload of Random.Range excludes its upper bound, so the index is always a
        // valid position in the array.
        item = SharedFunctions.AttachPrefab(itemNode, iItems[rnd].model);
        endGameItemSoundSource.clip = iItems[rnd].sound;
    }

    /// <summary>
    /// The shop item count equals the notification count from the Prita van view.
    /// </summary>
    protected override int GetNumberOfShopItems()
    {
        return gameBaseView.mainController.pritaVanView.GetNumberOfNotifications();
    }

    /// <summary>
    /// Entering the shop clears the item, its light and sound, and hides both the shop and circle
    /// roots.
    /// </summary>
    protected override void OnEnterShop()
    {
        base.OnEnterShop();
        if (item != null)
        {
            Object.Destroy(item);
            item = null;
        }
        itemsLight.gameObject.SetActive(false);
        endGameItemSoundSource.Stop();
        shopRoot.SetActive(false);
        circleRoot.SetActive(false);
    }
}
