/*
 * Runs the two-car ToyRace game view. Showing it sets ambient lighting, the cars, the GUI and a
 * fresh track; hiding it restores the ambient light and tears those down. States run None, then
 * Tutorial or Intro, then InGame, Winner and EndGame, through the base view's EnterState. InGame
 * times the round, eases the progress bars toward each car's coin count and enters Winner when
 * either car reaches TR_ToyCar.maxCoins. Winner tallies wins, awards coins and points the camera
 * at the winning car, and ResetTrack rebuilds the track between rounds.
 */
using UnityEngine;

[System.Serializable]
public class ToyRaceView : GameBaseView
{
  /// <summary>
  /// Its parent is also the parent for each newly built track and background.
  /// </summary>
  public GameObject light;

  public GameObject carRed;
  public GameObject carYellow;

  public Camera guiCamera;

  public GameObject raceTrackPrefab;
  public GameObject raceTrackBackroundPrefab;

  public GameObject inGameGUI;

  public Transform cameraAnimation;
  /// <summary>
  /// Set on entering Winner; Winner and EndGame copy its pose to the main camera, so it must be set
  /// before either state updates.
  /// </summary>
  private Transform cameraAnimationTarget;

  public Color ambientColor;

  private GameObject track;
  private GameObject background;

  public RectTransform redProgressBar;
  public RectTransform yellowProgressBar;

  public AudioSource ambienceAudioSource;
  public AudioSource pickupVanishSoundSource;
  public AudioSource[] carBounceSoundSource;

  public GameIntroBaseView introView;
  public GameWinnerBaseView gameWinnerView;
  public ToyRaceEndGameView endGameView;
  public ToyRaceTutorialView tutorialView;

  /// <summary>
  /// Win tallies since the view was shown; passed to endGameView and reset in internalShowView.
  /// </summary>
  private int totalRedScore;
  private int totalYellowScore;

  /// <summary>
  /// Seconds spent in InGame; reset on Intro and logged rounded on exit and EndGame.
  /// </summary>
  private float time;

  /// <summary>
  /// Captured once at init and restored on hide, since showing the view overwrites the ambient
  /// light.
  /// </summary>
  private Color originalAmbientColor;

  public BallSpawner ballSpawner;

  protected override void onGameQuit ()
  {
    SharedFunctions.LogFlurryEvent("TR_Exit", "Time", Mathf.RoundToInt(time).ToString());
  }

  protected override void internalInit()
  {
    base.internalInit();

    gameWinnerView.Init(this);
    endGameView.Init(this);
    introView.Init(this);
    tutorialView.Init(this);

    // Balls spawn only from InGame onward.
    ballSpawner.gameObject.SetActive(false);

    originalAmbientColor = RenderSettings.ambientLight;
  }

  protected override void internalShowView()
  {
    base.internalShowView();

    Color ambience = new Color(0.2f, 0.2f, 0.2f);

    RenderSettings.ambientGroundColor = ambience;
    RenderSettings.ambientSkyColor = ambience;

    RenderSettings.ambientIntensity = 1.0f;
    RenderSettings.fog = false;

    Screen.orientation = ScreenOrientation.Portrait;

    light.SetActive(true);

    carRed.SetActive(true);
    carYellow.SetActive(true);
    guiCamera.gameObject.SetActive(true);
    inGameGUI.SetActive(true);

    // Tallies are cleared before ResetTrack builds the track that Tutorial and Intro use.
    totalYellowScore = totalRedScore = 0;

    ResetTrack();

    ambienceAudioSource.Play();
    RenderSettings.ambientLight = ambientColor;

    cameraAnimation.gameObject.SetActive(true);
    mainCamera.transform.localPosition = new Vector3(0f, 35f, 0f);
    mainCamera.transform.localRotation = Quaternion.Euler(new Vector3(90f, 180f, 0f));

    // State None lets internalUpdate choose Tutorial or Intro once the controller's transition has
    // finished.
    EnterState(State.None);
  }

  protected override void internalHideView()
  {
    base.internalHideView();

    light.SetActive(false);

    carRed.SetActive(false);
    carYellow.SetActive(false);
    guiCamera.gameObject.SetActive(false);
    inGameGUI.SetActive(false);

    if (track != null)
    {
      Object.Destroy(track);
    }
    if (background != null)
    {
      Object.Destroy(background);
    }

    track = null;

    gameWinnerView.HideView();
    endGameView.HideView();
    introView.HideView();
    tutorialView.HideView();

    RenderSettings.ambientLight = originalAmbientColor;

    ambienceAudioSource.Stop();

    // The cars are only deactivated, so their drive loops are silenced explicitly.
    carRed.GetComponent<TR_ToyCar>().carDriveAudioSource.volume = 0f;
    carRed.GetComponent<TR_ToyCar>().carDriveCarpetAudioSource.volume = 0f;

    carYellow.GetComponent<TR_ToyCar>().carDriveAudioSource.volume = 0f;
    carYellow.GetComponent<TR_ToyCar>().carDriveCarpetAudioSource.volume = 0f;

    carYellow.GetComponent<TR_ToyCar>().GetCarGlow().gameObject.SetActive(false);
    carRed.GetComponent<TR_ToyCar>().GetCarGlow().gameObject.SetActive(false);

    cameraAnimation.gameObject.SetActive(false);

    ballSpawner.ClearBalls();
    ballSpawner.gameObject.SetActive(false);
  }

  protected override void internalUpdate ()
  {
    base.internalUpdate();

    // Runs once per show, since entering Tutorial or Intro leaves None.
    if (state == State.None && !mainController.IsInTransition())
    {
      if (IsTutorialEnabled(GetGameName()))
        EnterState(State.Tutorial);
      else
        EnterState(State.Intro);
    }
  }

  protected override void internalLateUpdate()
  {
  }

  public override string GetGameName()
  {
    return "ToyRace";
  }

  public override string GetGameNameShort()
  {
    return "TR";
  }

  protected override void internalEnterState(State iState)
  {
    switch(iState)
    {
      case State.InGame:
      {
        carRed.GetComponent<TR_ToyCar>().enabled = true;
        carYellow.GetComponent<TR_ToyCar>().enabled = true;

        // Starting the round enables car control, shows the in-game GUI and ball spawning, and
        // shows the quit button at half alpha.
        inGameGUI.GetComponent<Animator>().SetTrigger("Intro");

        ballSpawner.gameObject.SetActive(true);
        appQuitButton.SetActive(true);
        SharedFunctions.SetAlpha(appQuitButtonRenderer, 0.5f);
        ResetAppQuitButton();

        SharedFunctions.LogFlurryEvent("TR_Enter_InGame");

        break;
      }
      case State.Intro:
      {
        introView.ShowView();
        time = 0;

        // The first Intro uses the track built on show; after any win, the track is rebuilt for
        // the next round.
        if (totalRedScore + totalYellowScore > 0)
          ResetTrack();

        break;
      }
      case State.Winner:
      {
        // Yellow wins the camera if it reached maxCoins, otherwise red; if both did, the camera
        // follows yellow but both tallies rise.
        cameraAnimation.position = (carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins) ? carYellow.transform.position : carRed.transform.position;
        cameraAnimationTarget = cameraAnimation.Find("CameraRotate/Camera/" + ((carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins) ? "CameraYellow" : "CameraRed"));     
        ballSpawner.ClearBalls();
        ballSpawner.gameObject.SetActive(false);

        inGameGUI.GetComponent<Animator>().SetTrigger("Outro");

        gameWinnerView.ShowView(carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins
                                , carRed.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins, endGameView.topBackgroundColor, endGameView.bottomBackgroundColor);

        if (carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins)
          totalYellowScore++;

        if (carRed.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins)
          totalRedScore++;

        // Awards the sum of both cars' coins; for example, 10 and 6 give 16.
        mainController.GiveCoins(carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() + carRed.GetComponent<TR_ToyCar>().GetCoinCollected());
        appQuitButton.SetActive(false);
        break;
      }
      case State.EndGame:
      {
        endGameView.ShowView(carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins
                                , carRed.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins);

        SharedFunctions.LogFlurryEvent("TR_Enter_EndGame", "Time", Mathf.RoundToInt(time).ToString());

        break;
      }
      case State.Tutorial:
      {
        tutorialView.ShowView();

        carRed.GetComponent<TR_ToyCar>().enabled = true;
        carYellow.GetComponent<TR_ToyCar>().enabled = true;

        // Places two balls of the first ballInfo prefab on the tutorial checkpoint nodes, rotated
        // 90 degrees about X.
        GameObject ball1 = SharedFunctions.AttachPrefab(track.GetComponent<TR_RaceTrack>().GetRaceTrack().Find("TutorialCheckpoints/TutorialCheckpoint1"), ballSpawner.ballInfo[0].prefab);
        GameObject ball2 = SharedFunctions.AttachPrefab(track.GetComponent<TR_RaceTrack>().GetRaceTrack().Find("TutorialCheckpoints/TutorialCheckpoint2"), ballSpawner.ballInfo[0].prefab);

        Quaternion localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
        ball2.transform.localRotation = localRotation;
        ball1.transform.localRotation = localRotation;

        SharedFunctions.LogFlurryEvent("TR_Enter_Tutorial");

        break;
      }
    }
  }

  /// <summary>
  /// Only EndGame and Tutorial draw through their subviews' OnGUI.
  /// </summary>
  protected override void internalOnGUI()
  {
    switch(state)
    {
      case State.InGame:
      {
        break;
      }
      case State.Intro:
      {
        break;
      }
      case State.EndGame:
      {
        endGameView.OnGUI();

        break;
      }
      case State.Tutorial:
      {       
        tutorialView.OnGUI();

        break;
      }
    }
  }

  protected override void internalUpdateState()
  {
    // The pointer ray through the GUI camera is used only by the EndGame view.
    Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition);

    if (state == State.Winner || state == State.EndGame)
    {
       // Keeps the camera rig on the winning car as it moves, with the same yellow-first choice as
       // on entering Winner.
       cameraAnimation.position = (carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins) ? carYellow.transform.position : carRed.transform.position;
       mainCamera.transform.position = cameraAnimationTarget.position;
       mainCamera.transform.rotation = cameraAnimationTarget.rotation;
    }
    else
    {
      // Fixed overhead view: 35 units up, pitched 90 degrees to look down, yawed 180.
      mainCamera.transform.localPosition = new Vector3(0f, 35f, 0f);
      mainCamera.transform.localRotation = Quaternion.Euler(new Vector3(90f, 180f, 0f));
    }

    switch (state)
    {
      case State.Intro:
      {
        introView.Update();

        break;
      }
      case State.InGame:
      {
        time += Time.deltaTime;

        // Target width is 1500 times the coin share; 5 of 10 coins gives 750, eased toward at a
        // rate of 6*dt with height fixed at 300.
        redProgressBar.sizeDelta = new Vector2(Mathf.Lerp(redProgressBar.sizeDelta.x, 1500 * (carRed.GetComponent<TR_ToyCar>().GetCoinCollected() / ((float)TR_ToyCar.maxCoins)), Time.deltaTime * 6f), 300);
        yellowProgressBar.sizeDelta = new Vector2(Mathf.Lerp(yellowProgressBar.sizeDelta.x, 1500 * (carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() / ((float)TR_ToyCar.maxCoins)), Time.deltaTime * 6f), 300);

        // Winner is entered on the first frame either car reaches the cap; leaving InGame stops
        // this check.
        if (carRed.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins || carYellow.GetComponent<TR_ToyCar>().GetCoinCollected() >= TR_ToyCar.maxCoins)
          EnterState(State.Winner);

        ProcessAppQuitButton(guiCamera);

        break;
      }
      case State.EndGame:
      {
        endGameView.Update(ray, totalYellowScore, totalRedScore);

        break;
      }
      case State.Winner:
      {
        gameWinnerView.Update();

        break;
      }
      case State.Tutorial:
      {
        tutorialView.Update();

        break;
      }
    }
  }

  /// <summary>
  /// Destroys the old track and background and clears the balls, then builds new ones under the
  /// light's parent. It puts each car on its start node, yawed 180 degrees from the node (a node at
  /// 90 gives -90), disables car control and zeroes the coins and bars.
  /// </summary>
  public void ResetTrack()
  {
    if (track != null)
    {
      Object.Destroy(track);
    }
    if (background != null)
    {
      Object.Destroy(background);
    }

    ballSpawner.ClearBalls();

    track = SharedFunctions.AttachPrefab(light.transform.parent, raceTrackPrefab);
    background = SharedFunctions.AttachPrefab(light.transform.parent, raceTrackBackroundPrefab);

    carRed.transform.position = track.GetComponent<TR_RaceTrack>().GetCarNodeRed().position;
    carRed.transform.rotation = Quaternion.Euler(0f, -180f + track.GetComponent<TR_RaceTrack>().GetCarNodeRed().rotation.eulerAngles.y, 0f);

    carYellow.transform.position = track.GetComponent<TR_RaceTrack>().GetCarNodeYellow().position;
    carYellow.transform.rotation = Quaternion.Euler(0f, -180f + track.GetComponent<TR_RaceTrack>().GetCarNodeYellow().rotation.eulerAngles.y, 0f);

    carRed.GetComponent<TR_ToyCar>().enabled = false;
    carYellow.GetComponent<TR_ToyCar>().enabled = false;

    carRed.GetComponent<TR_ToyCar>().SetCoinCollected(0);
    carYellow.GetComponent<TR_ToyCar>().SetCoinCollected(0);    

    redProgressBar.sizeDelta = new Vector2(0, 300);
    yellowProgressBar.sizeDelta = new Vector2(0, 300);
  }

  /// <summary>
  /// The end-game animation callbacks are forwarded to endGameView.
  /// </summary>
  public override void OnEndGameOutroComplete()
  {
    endGameView.OnEndGameOutroComplete();
  }

  public override void OnEndGameIntroComplete()
  {
    endGameView.OnEndGameIntroComplete();
  }
}
