/*
 * Runs the end-of-game screen. ShowView plays its intro animation, or jumps straight to idle when
 * coming back from the shop, and works out which game comes next. Update hit-tests the click ray
 * against the replay, menu, shop and next-game buttons, and accepts button clicks only while the
 * animator sits in its idle state. OnGUI draws badge counts for shop items and next-game
 * notifications. Init must run first, since it fetches the animator the other methods use, and the
 * last two public methods are targets for animation events.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameEndGameBaseView : GameStateBaseView
{
	public GameObject endGame;
	protected Animator endGameAnimator;
	public Renderer replayButton;
	public Renderer menuButton;
	public Renderer nextGameButton;
	public Renderer iconNextGame;
	public GameObject shopRoot;
	public GameObject shopItemsAvailable;
    public GameObject nextGameNotificationRoot;
    public LabelViewSkinned nextGameNotificationLabel;
	public LabelViewSkinned shopItemsAvailableLabel;
	public AudioSource endGameAudioSource;
	public bool hasShop;
	
	private GamesInformation.GameData nextGameInformation;

	protected virtual Camera GetGUICamera ()
	{
		return gameBaseView.mainCamera;
	}

	/// <summary>
	/// Buttons respond only while layer 0 of the animator is in the state named idle, so clicks
	/// during the intro or outro animations are ignored.
	/// </summary>
	protected virtual bool IsButtonsInteractable ()
	{
		return endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle");
	}

	protected virtual void OnReplayClick()
	{
		if (gameBaseView.mainController.IsAdsEnabled())
		{
			gameBaseView.adWrapper.HideBanner();
		}

		gameBaseView.mainController.guiClickSoundSource.Play();
		SharedFunctions.LogFlurryEvent(gameBaseView.GetGameNameShort() + "_EndGame_ClickReplay");
	}

	protected virtual void OnMenuClick()
	{
		if (gameBaseView.mainController.IsAdsEnabled())
		{
			gameBaseView.adWrapper.HideBanner();
		}

		gameBaseView.mainController.guiClickSoundSource.Play();
		SharedFunctions.LogFlurryEvent(gameBaseView.GetGameNameShort() + "_EndGame_ClickMenu");
		gameBaseView.mainController.TransitionToState(MainController.State.MainMenu);
	}

	protected virtual void OnFadeInComplete()
	{
		if (gameBaseView.mainController.IsAdsEnabled() && gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			gameBaseView.adWrapper.ShowBanner();
		}
	}

	protected virtual int GetNumberOfShopItems()
	{
		// for games with a shop override to return the number of available items
	    return 0;
	}

	protected virtual void OnEnterShop()
	{
		SharedFunctions.LogFlurryEvent(gameBaseView.GetGameNameShort() + "_EndGame_ClickShop");
	}

	protected virtual void OnNextGameClick()
	{
		if (gameBaseView.mainController.IsAdsEnabled())
		{
			gameBaseView.adWrapper.HideBanner();
		}

		gameBaseView.mainController.guiClickSoundSource.Play();
		SharedFunctions.LogFlurryEvent(gameBaseView.GetGameNameShort() + "_EndGame_ClickNextGame");
	}

	public void Init(GameBaseView iGameBaseView)
	{
		base.Init(iGameBaseView);
		endGameAnimator = endGame.GetComponent<Animator>();

		// Games without a shop have the entry hidden; Update also checks hasShop, so no click
		// reaches it.
		if (!hasShop && shopRoot != null)
		{
			shopRoot.gameObject.SetActive(false);
		}
	}

	public void ShowView ()
	{
		endGame.SetActive(true);
		
		// Only a fresh finish logs the result, picks the next game from the one- or two-player
		// list, plays the intro and reports the finish to gamesInformation. A return from the shop
		// keeps the earlier nextGameInformation and skips to idle.
		if (gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			SharedFunctions.LogFlurryEvent("Game_Finish", "GameName", gameBaseView.GetGameName());

			nextGameInformation = gameBaseView.mainController.mainMenuView.IsTwoPlayerSection()
				                      ? gameBaseView.mainController.gamesInformation.GetNextTwoPlayerGame(gameBaseView.GetGameName())
                                      : gameBaseView.mainController.gamesInformation.GetNextOnePlayerGame(gameBaseView.GetGameName());

			endGameAnimator.SetTrigger("Intro");

			gameBaseView.mainController.gamesInformation.OnFinishGame(gameBaseView.GetGameName());
			
			if (iconNextGame.gameObject.activeSelf && nextGameInformation != null)
			{
				iconNextGame.material.mainTexture = nextGameInformation.nextGameTexture;
			}
		}
		else
		{
			endGameAnimator.SetTrigger("Idle");
			OnFadeInComplete();
		}

		if (iconNextGame.gameObject.activeSelf && nextGameInformation != null &&  nextGameNotificationRoot != null)
		{
			nextGameNotificationRoot.SetActive(GetNextGameNotificationsCount() > 0);
		}
		
		if (hasShop)
		{
			shopItemsAvailable.SetActive(GetNumberOfShopItems() > 0);
		}
		
		// The end sound plays only on a fresh finish, not when coming back from the shop.
		if (endGameAudioSource != null && gameBaseView.GetPreviousState() != GameBaseView.State.Shop)
		{
			endGameAudioSource.Play();
		}
	}

	public virtual void HideView ()
	{
		endGame.SetActive(false);
	}

	/// <summary>
	/// The button checks are separate ifs, so one click whose ray crosses several buttons' bounds
	/// triggers each of them in turn.
	/// </summary>
	public virtual void Update (Ray iCameraRay)
	{
		bool isButtonsInteractable = IsButtonsInteractable();
		if (Input.GetMouseButtonDown(0))
		{
			if (replayButton.bounds.IntersectRay(iCameraRay) && isButtonsInteractable)
			{
				OnReplayClick();
				SharedFunctions.LogFlurryEvent("Game_Replay", "GameName", gameBaseView.GetGameName());
				gameBaseView.mainController.guiClickSoundSource.Play();
				// Replay starts the Outro animation; OnEndGameOutroComplete, when fired at its
				// end, sends the game back to Intro and hides this screen.
				endGameAnimator.SetTrigger("Outro");
			}
		}
		
		// Escape works without the idle check, so it can leave to the menu during the end screen
		// animations; a tap on the menu button waits for idle, as the other buttons do.
		if ((Input.GetMouseButtonDown(0) && menuButton.bounds.IntersectRay(iCameraRay) && isButtonsInteractable) || Input.GetKeyDown(KeyCode.Escape))
		{
			OnMenuClick();
		}
		
		if (Input.GetMouseButtonDown(0) && hasShop && shopRoot != null && shopRoot.activeSelf)
		{
			if (shopRoot.GetComponent<Renderer>().bounds.IntersectRay(iCameraRay) && isButtonsInteractable)
			{
				gameBaseView.mainController.guiClickSoundSource.Play();
				OnEnterShop();
				// Entering the Shop state makes Shop the previous state, which ShowView and
				// OnFadeInComplete check on the way back.
				gameBaseView.EnterState(GameBaseView.State.Shop);
			}
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			if (nextGameButton.bounds.IntersectRay(iCameraRay) && isButtonsInteractable)
			{
				gameBaseView.mainController.guiClickSoundSource.Play();
				OnNextGameClick();
				SharedFunctions.LogFlurryEvent("EndGame_NextGame", "GameName", gameBaseView.GetGameName());
				// Uses the next-game state stored by the last fresh ShowView.
				gameBaseView.mainController.TransitionToState(nextGameInformation.nextGameState);
			}
		}
	}
	
	public void OnGUI()
	{
		if (hasShop && GetNumberOfShopItems() > 0)
		{
			// Counts are capped at 9 so the badge shows one digit; for example, 12 available items
			// display as 9.
			shopItemsAvailableLabel.OnGUI(GetGUICamera(), Mathf.Min(9, GetNumberOfShopItems()).ToString());
		}

        if (nextGameInformation != null)
        {
            BaseView nextGameView = gameBaseView.mainController.GetBaseView(nextGameInformation.nextGameState);

            if (nextGameNotificationRoot != null && nextGameView is GameBaseView &&
                (gameBaseView.mainController.GetBaseView(nextGameInformation.nextGameState) as GameBaseView)
                .GetNumberOfNotifications() > 0)
            {
                nextGameNotificationLabel.OnGUI(GetGUICamera(),
                    Mathf.Min(9, (gameBaseView.mainController.GetBaseView(nextGameInformation.nextGameState) as GameBaseView)
                        .GetNumberOfNotifications()).ToString());
            }
        }
	}

	private int GetNextGameNotificationsCount()
	{
		// Returns 0 when no next game is known or its view is not a GameBaseView.
		if (nextGameInformation != null)
		{
			BaseView nextGameView = gameBaseView.mainController.GetBaseView(nextGameInformation.nextGameState);
			if (nextGameView is GameBaseView)
			{
				return (nextGameView as GameBaseView).GetNumberOfNotifications();
			}
		}

        return 0;
	}
	
	//
	// Public methods to trigger from animation
	//
	
	public void OnEndGameOutroComplete()
	{
		// Called when the outro ends, this restarts the round by entering Intro and then hides the
		// end screen.
		gameBaseView.EnterState(GameBaseView.State.Intro);
		HideView();
	}
	
	/// <summary>
	/// Called when the intro ends, this shows the banner through OnFadeInComplete when ads are on
	/// and the previous state was not Shop.
	/// </summary>
	public void OnEndGameIntroComplete ()
	{
		OnFadeInComplete();
	}
}
