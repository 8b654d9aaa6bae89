/*
 * Base class for destructible buildings. Start attaches the mesh, sets up its animation and then
 * calls the internalStart hook. Destroy plays the destroy animation, calls internalDestroy, spawns
 * a coin drop and credits coins and score through the shared MainController. Subclasses add
 * behaviour through the two virtual hooks.
 */
using UnityEngine;

public class TB_Building : MonoBehaviour
{
    public GameObject meshPrefab;
    public GameObject coinDropPrefab;

    protected GameObject mesh = null;
    public int score = 30;
    public int coins = 1;

    /// <summary>
    /// Static, so it is looked up once by the first building to start and then shared by every
    /// instance.
    /// </summary>
    protected static MainController mainController = null;

    protected virtual void internalStart() {}
    protected virtual void internalDestroy() {}

    // Use this for initialization
    void Start()
    {
        if (mainController == null)
            mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();

        mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);

        // some cannons have no idle animation, only a destroy animation
        if (mesh.GetComponent<Animation>().clip.name == "destroy")
        {
            mesh.GetComponent<Animation>().Stop();
            mesh.GetComponent<Animation>().enabled = false;
        }
        else
        {
            // Starts idle at a random normalized time so buildings do not animate in sync.
            SharedFunctions.SampleAnimation(mesh.GetComponent<Animation>(), "idle", Random.value);
            mesh.GetComponent<Animation>().Play();
        }

        internalStart();
    }
	
    public void Destroy()
    {
        // While the destroy clip is playing, further hits from bombs or rockets in range do
        // nothing, so coins and score are granted once per destruction.
        if (mesh != null && !mesh.GetComponent<Animation>().IsPlaying("destroy"))
        {
            internalDestroy();

            mesh.GetComponent<Animation>().enabled = true;
            mesh.GetComponent<Animation>().Play("destroy");

            GameObject coinDrop = (GameObject)Instantiate(coinDropPrefab, transform.position, Quaternion.identity);
            // The coin drop displays the coins doubled when the premium purchase is reported, so 1
            // shows as 2, while GiveCoins below receives the plain amount.
            coinDrop.GetComponent<TB_CoinDrop>().Init(StoreKitWrapper.IsPurchased("FingerFights_Premium") ? coins * 2 : coins);

            mainController.GiveCoins(coins);
            mainController.toyBomberView.player.GiveScore(score);
        }
    }
}
