/*
 * End-of-game view for the plane game, built on the shared one-player end screen. On a completed
 * level it plays a flyby sound and shows an end-game airplane, unless the previous state was Shop.
 * When its fade-in finishes, it clears the world generator and, for a completed level, disables
 * the player.
 */
using UnityEngine;


[System.Serializable]
public class ToyBomberEndGame : OnePlayerGameEndGameView
{
    public AudioSource planeFlybyAudioSource;
    public GameObject endGameAirplane;

    public override void HideView()
    {
        base.HideView();

        this.endGameAirplane.SetActive(false);
        this.planeFlybyAudioSource.Stop();
    }

    /// <summary>
    /// The shop badge count comes from the toy shop view's notification count.
    /// </summary>
    protected override int GetNumberOfShopItems()
    {
        return this.gameBaseView.mainController.toyBomberView.toyShopView.GetNumberOfNotifications();
    }

    protected override void OnEnterShop()
    {
        base.OnEnterShop();
        this.planeFlybyAudioSource.Stop();
    }

    protected override void OnFadeInComplete()
    {
        base.OnFadeInComplete();

        // Coming back from the shop leaves the world and the player as they are.
        if (this.gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
        {
            this.gameBaseView.mainController.toyBomberView.worldGenerator.Clear();

            if (this.isLevelComplete)
                this.gameBaseView.mainController.toyBomberView.player.Disable();
        }
    }

    public void ShowView(int iLevel, float iLevelCompletePercentage, int iCoinBonus)
    {
        base.ShowView(iLevel, iLevelCompletePercentage, iCoinBonus);

        if (this.isLevelComplete && this.gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
        {
            this.planeFlybyAudioSource.Play();
            this.endGameAirplane.SetActive(true);
        }
    }
}
