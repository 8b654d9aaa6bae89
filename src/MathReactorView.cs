/*
 * Runs a two-player math duel in which top and bottom players race through a shared, lazily grown
 * list of equations, tapping the left or right answer before the clock runs out. Showing the view
 * leaves the game in the None state, and the update loop moves it to Intro once the main
 * controller finishes its transition. Intro resets scores and fills both the current and the "New"
 * digit renderers, and InGame plays the roll-in animations. Each InGame frame advances the timer,
 * reads touches, scores answers and moves to Winner, and the winner and end-game views are driven
 * from here. Difficulty, time and victory counts are shared by both players and by every round.
 */
using UnityEngine;

[System.Serializable]
public class MathReactorView : GameBaseView
{
	//
	// Inspector variables
	//
	public Renderer backgroundOrnament;
	public Renderer backgroundColors;
	
	public GameObject clock;
	public GameObject clockProgress;
	public GameObject topEquation;
	public GameObject bottomEquation;
	public GameObject topAnswer;
	public GameObject bottomAnswer;

	public GameObject backgroundColorsGUI;

	public Animator topEquationAnimator;
	public Animator bottomEquationAnimator;
	public Animator topChoiceButtonsAnimator;
	public Animator bottomChoiceButtonsAnimator;

	//Multiple digits per equation are able to display
	//the equation written as optional asstetic
	public Renderer[] topEquationDigits1;
	public Renderer[] topEquationNewDigits1;
	public Renderer[] topEquationDigits2;
	public Renderer[] topEquationNewDigits2;
	public Renderer topEquationMinus;
	public Renderer topEquationNewMinus;
	public Renderer topEquationPlus;
	public Renderer topEquationNewPlus;
	public Renderer topEquationMultiply;
	public Renderer topEquationNewMultiply;
	public Renderer topEquationDivide;
	public Renderer topEquationNewDivide;

	public Renderer[] bottomEquationDigits1;
	public Renderer[] bottomEquationNewDigits1;
	public Renderer[] bottomEquationDigits2;
	public Renderer[] bottomEquationNewDigits2;
	public Renderer bottomEquationMinus;
	public Renderer bottomEquationNewMinus;
	public Renderer bottomEquationPlus;
	public Renderer bottomEquationNewPlus;
	public Renderer bottomEquationMultiply;
	public Renderer bottomEquationNewMultiply;
	public Renderer bottomEquationDivide;
	public Renderer bottomEquationNewDivide;

	//Each digit gets its own renderer, eg. number 32 = 3 and 2. Which number
	//the renderer is getting is assigned by script.
	public Renderer[] topAnswerLeftDigits;
	public Renderer[] topAnswerLeftNewDigits;
	public Renderer[] topAnswerRightDigits;
	public Renderer[] topAnswerRightNewDigits;

	public Renderer[] bottomAnswerLeftDigits;
	public Renderer[] bottomAnswerLeftNewDigits;
	public Renderer[] bottomAnswerRightDigits;
	public Renderer[] bottomAnswerRightNewDigits;


	//Shades the buttons to visualize if you selected the right answer.
	public Color buttonCorrectColor;
	public Color buttonIncorrectColor;
	public Renderer[] bottomButtonColoring;
	public Renderer[] topButtonColoring;
	
	//
	//Used for touch input, each answer fires off its own input effect.
	//
	public Collider topLeftAnswerCollider;
	public Collider topRightAnswerCollider;
	public Collider bottomLeftAnswerCollider;
	public Collider bottomRightAnswerCollider;
	
	//Fullscreen screenflashes, doesn't effect Alpha channel, use values -2 to 0 on UVChannel.
	//In this game we're using them to show if you selected the correct answer (green flash)
	//and incorrect answer (red flash).
	public Renderer screenFlashTop;
	public Renderer screenFlashBottom;
	public Renderer wrongAnswerFXTop;
	public Renderer wrongAnswerFXBottom;

	//Audio
	public AudioSource winAudioSource;
	public AudioSource countdownEndAudioSource;
	public AudioSource rightAnswerTopAudioSource;
	public AudioSource rightAnswerBottomAudioSource;
	public AudioSource wrongAnswerTopAudioSource;
	public AudioSource wrongAnswerBottomAudioSource;
	public AudioClip[] rightAnswerTopSounds;
	public AudioClip[] rightAnswerBottomSounds;

	public Renderer endGameTopCup;
	public Renderer endGameBottomCup;

	//
	// Private variables
	//
	private float time = 0.0f;
	/// <summary>
	/// Scores go down by one on each wrong answer and have no floor, so they can be negative.
	/// </summary>
	private int topPlayerScore = 0;
	private int bottomPlayerScore = 0;
	
	//How challenging the next equation is going to be (0 == easy, 1 == impossible)
	private float difficulty = 0.0f;
	
	//How many times each player won
	private int topPlayerVictories = 0;
	private int bottomPlayerVictories = 0;
	
	/// <summary>
	/// Set once the three-second warning sound has played so it plays only once per round; Intro
	/// clears it.
	/// </summary>
	private bool endCountdownNotified = false;
	/// <summary>
	/// The background's texture offset, kept so the end-game cups can be given the same color
	/// strip.
	/// </summary>
	private Vector2 colorOffset;
	
	//Flags to animate the screen flash, so it flashes on screen when its supposed to.
	private bool animateTopScreenFlash;
	private bool animateBottomScreenFlash;
	private bool animateWrongAnswerFXTop;
	private bool animateWrongAnswerFXBottom;
	
	//Index of the equation each player is currently answering
	private int topPlayerEquation = 1;
	private int bottomPlayerEquation = 1;

	private System.Collections.ArrayList equations;

	//field that store the intro ui view state instance
	//use this to handle lagic in editor instead of controlling in GameBaseView
	public GameIntroBaseView gameIntroView;

	public TwoPlayerGameEndGameView gameEndGameView;

	public GameWinnerBaseView gameWinnerView;


	public int GetTopPlayerEquation()
	{
		return topPlayerEquation;	
	}
	
	public int GetBottomPlayerEquation()
	{
		return bottomPlayerEquation;	
	}
	
	public int GetTopPlayerScore()
	{
		return topPlayerScore;
	}
	
	public int GetBottomPlayerScore()
	{
		return bottomPlayerScore;
	}
	
	public int GetTopPlayerVictories()
	{
		return topPlayerVictories;
	}
	
	public int GetBottomPlayerVictories()
	{
		return bottomPlayerVictories;
	}

	/// <summary>
	/// Plays the same roll-out animations as the Winner state and logs the elapsed play time
	/// rounded to whole seconds.
	/// </summary>
	protected override void onGameQuit ()
	{
		SharedFunctions.LogFlurryEvent("MR_Exit", "Time", Mathf.RoundToInt(time).ToString());
		//
		//Animates out
		//
		clock.GetComponent<Animator>().Play("outro");
		topEquation.GetComponent<Animator>().Play("Rollout");
		bottomEquation.GetComponent<Animator>().Play("Rollout");
		topAnswer.GetComponent<Animator>().Play("Rollout");
		bottomAnswer.GetComponent<Animator>().Play("Rollout");
	}

	protected override void internalInit()
	{
		base.internalInit();

		gameIntroView.Init(this);
		gameEndGameView.Init(this);
		gameWinnerView.Init(this);

		equations = new System.Collections.ArrayList();
	}

	protected override void internalShowView()
	{
		base.internalShowView();

		//
		// Set environment:
		Color ambientSkyColor = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientGroundColor = ambientSkyColor;
		RenderSettings.ambientSkyColor = ambientSkyColor;
		RenderSettings.ambientIntensity = 1.0f;
		RenderSettings.fog = false;
		Screen.orientation = ScreenOrientation.AutoRotation;

		backgroundOrnament.gameObject.SetActive(true);
		backgroundColors.gameObject.SetActive(true);
		clock.SetActive(true);
		topEquation.SetActive(true);
		bottomEquation.SetActive(true);
		topAnswer.SetActive(true);
		bottomAnswer.SetActive(true);
		
		RandomizeBackgroundColor();
		
		appQuitButton.SetActive(false);
		
		//Initialize equations
		topPlayerEquation = bottomPlayerEquation = 1;
		equations = new System.Collections.ArrayList();
		
		//
		// Disable tutorial
		//
		GameBaseView.DisableTutorial(GetGameName());

		EnterState(GameBaseView.State.None);
	}
	
	protected override void internalHideView()
	{
		base.internalHideView();

		gameIntroView.HideView();
		gameEndGameView.HideView();
		gameWinnerView.HideView();
		
		backgroundOrnament.gameObject.SetActive(false);
		backgroundColors.gameObject.SetActive(false);
		clock.SetActive(false);
		topEquation.SetActive(false);
		bottomEquation.SetActive(false);
		topAnswer.SetActive(false);
		bottomAnswer.SetActive(false);
	}
	
	protected override void internalUpdate()
	{
		base.internalUpdate();

		// Waiting until the main controller's transition has ended keeps Intro from starting while
		// the screen is still changing.
		if (state == State.None && !mainController.IsInTransition())
		{
			EnterState(State.Intro);
		}

	}

	public override string GetGameName()
	{
		return "MathReactor";	
	}
	
	public override string GetGameNameShort()
	{
		return "MR";	
	}

	protected override void internalEnterState(GameBaseView.State iState)
	{
		switch (iState)
		{
			case GameBaseView.State.InGame:

				//
				// Play intro animation
				//
				topEquationAnimator.Play("Rollin");
				bottomEquationAnimator.Play("Rollin");
				topChoiceButtonsAnimator.Play("Rollin");
				bottomChoiceButtonsAnimator.Play("Rollin");
				
				// The same time value you will receive in the update function
				topEquationAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				bottomEquationAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				topChoiceButtonsAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				bottomChoiceButtonsAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				
				time = 0.0f;
				
				appQuitButton.SetActive(true);
				SharedFunctions.SetAlpha(appQuitButtonRenderer, 0.5f);
				ResetAppQuitButton();


				SharedFunctions.LogFlurryEvent("MR_Enter_InGame");

				break;
			
			case GameBaseView.State.Winner:
				// Each flag is true when that player's score is at least the other's, so on a tie
				// both are true.
				gameWinnerView.ShowView(GetTopPlayerScore() >= GetBottomPlayerScore(), GetBottomPlayerScore() >= GetTopPlayerScore(), Color.white, Color.white);

				clock.GetComponent<Animator>().Play("outro");
				topEquation.GetComponent<Animator>().Play("Rollout");
				bottomEquation.GetComponent<Animator>().Play("Rollout");
				topAnswer.GetComponent<Animator>().Play("Rollout");
				bottomAnswer.GetComponent<Animator>().Play("Rollout");
				
				winAudioSource.Play();
				
				// Winner is only entered from InGame when the scores differ, so in that path
				// exactly one of these two counters goes up.
				if (GetTopPlayerScore() >= GetBottomPlayerScore())
					topPlayerVictories++;
				if (GetBottomPlayerScore() >= GetTopPlayerScore())
					bottomPlayerVictories++;
					
				appQuitButton.SetActive(false);
				
				break;
				
			case GameBaseView.State.Intro:

				gameIntroView.ShowView();

				//
				// Play intro animation
				//
				clock.GetComponent<Animator>().Play("intro");
				appQuitButton.SetActive(false);

				// Clearing the list and resetting both indices to 1 means the first GetEquation
				// call below creates equation 1 and every later call in this block reuses it.
				bottomPlayerEquation = topPlayerEquation = 1;
				bottomPlayerScore = topPlayerScore = 0;
				equations.Clear();
				endCountdownNotified = false;

				//
				// Initialize equations
				//
				UpdateEquation(GetEquation(topPlayerEquation), topEquationDigits1, topEquationDigits2, topEquationMinus, topEquationMultiply, topEquationPlus, topEquationDivide);
				UpdateEquation(GetEquation(bottomPlayerEquation), bottomEquationDigits1, bottomEquationDigits2, bottomEquationMinus, bottomEquationMultiply, bottomEquationPlus, bottomEquationDivide);
				UpdateEquation(GetEquation(topPlayerEquation), topEquationNewDigits1, topEquationNewDigits2, topEquationNewMinus, topEquationNewMultiply, topEquationNewPlus, topEquationNewDivide);
				UpdateEquation(GetEquation(bottomPlayerEquation), bottomEquationNewDigits1, bottomEquationNewDigits2, bottomEquationNewMinus, bottomEquationNewMultiply, bottomEquationNewPlus, bottomEquationNewDivide);
				
				UpdateAnswer(GetEquation(topPlayerEquation), topAnswerLeftDigits, topAnswerRightDigits);
				UpdateAnswer(GetEquation(topPlayerEquation), topAnswerLeftNewDigits, topAnswerRightNewDigits);
				UpdateAnswer(GetEquation(bottomPlayerEquation), bottomAnswerLeftDigits, bottomAnswerRightDigits);
				UpdateAnswer(GetEquation(bottomPlayerEquation), bottomAnswerLeftNewDigits, bottomAnswerRightNewDigits);
				
				break;
			
			case GameBaseView.State.EndGame:

				gameEndGameView.ShowView(GetTopPlayerScore() >= GetBottomPlayerScore(), GetBottomPlayerScore() >= GetTopPlayerScore());

				// The color offset is applied again here so the cups match the background chosen
				// when the view was shown.
				endGameTopCup.material.SetTextureOffset("_MainTex2", colorOffset);
				endGameBottomCup.material.SetTextureOffset("_MainTex2", colorOffset);

				SharedFunctions.LogFlurryEvent("MR_Enter_EndGame", "Time", Mathf.RoundToInt(time).ToString());

				break;
		}	
	}
		
	/// <summary>
	/// Only EndGame forwards OnGUI; the Intro and Winner cases do nothing.
	/// </summary>
	protected override void internalOnGUI()
	{
		switch (state)
		{
			case State.Intro:
				break;
			
			case State.Winner:
				break;
			
			case State.EndGame:
				gameEndGameView.OnGUI();
				break;
		}
	}
	
	protected override void internalUpdateState()
	{
		Ray mouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		// The ornament texture scrolls along U at 0.2 units per second, and V is held at 0.
		backgroundOrnament.material.mainTextureOffset = new Vector2(backgroundOrnament.material.mainTextureOffset.x + Time.deltaTime * 0.2f, 0.0f);
		// The line eases toward its target at a rate of deltaTime*4 each frame rather than jumping
		// there.
		backgroundColorsGUI.transform.position = new Vector3(backgroundColorsGUI.transform.position.x, backgroundColorsGUI.transform.position.y, Mathf.Lerp(backgroundColorsGUI.transform.position.z, GetBackgroundLinePosition(), Time.deltaTime * 4.0f));
		
		// Flashes for correct answers run toward U = -2, and wrong-answer effects run toward U =
		// -1.
		AnimateScreenFlash(ref animateTopScreenFlash, screenFlashTop, -2.0f);
		AnimateScreenFlash(ref animateBottomScreenFlash, screenFlashBottom, -2.0f);
		AnimateScreenFlash(ref animateWrongAnswerFXTop, wrongAnswerFXTop, -1.0f);
		AnimateScreenFlash(ref animateWrongAnswerFXBottom, wrongAnswerFXBottom, -1.0f);

		switch (state)
		{
			case State.Intro:

				gameIntroView.Update();
				break;
			case State.InGame:

				time += Time.deltaTime;

				// The finger returned here is skipped in the touch loop below, so a finger on the
				// quit button never answers.
				int appQuitButtonFingerId = ProcessAppQuitButton();

				// The round ends only when time is up and the scores differ; on a tie GetTimeLeft
				// holds at 1 and play goes on until someone pulls ahead.
				if (time >= GetMaxPlayTime() && topPlayerScore != bottomPlayerScore)
				{
					EnterState(State.Winner);
					break;
				}
				if (GetTimeLeft() <= 3.0f && !endCountdownNotified)
				{
					countdownEndAudioSource.Play();
					endCountdownNotified = true;
				}

				topEquationAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				bottomEquationAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				topChoiceButtonsAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				bottomChoiceButtonsAnimator.SetFloat("GameTimeLeft", GetTimeLeft());
				
				//
				// Show appropriate button color
				//
				foreach(Renderer buttonColor in bottomButtonColoring)
					buttonColor.material.color = Color.Lerp(buttonColor.material.color, Color.white, Time.deltaTime*3.0f);
				foreach(Renderer buttonColor in topButtonColoring)
					buttonColor.material.color = Color.Lerp(buttonColor.material.color, Color.white, Time.deltaTime*3.0f);

				//
				// Validate button input
				//
				for (int i = 0; i < Input.touchCount; i ++)
				{
					// Only touches in the Began phase count, so holding a finger down gives one
					// answer, not one per frame.
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						if (Input.GetTouch(i).fingerId != 	appQuitButtonFingerId)
						{
							mouseRay = mainCamera.ScreenPointToRay(Input.GetTouch(i).position);

							//
							// Bottom player can always answer
							//
							if (bottomEquationAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
							{
								if (bottomLeftAnswerCollider.bounds.IntersectRay(mouseRay) || bottomRightAnswerCollider.bounds.IntersectRay(mouseRay))
								{
									if (bottomLeftAnswerCollider.bounds.IntersectRay(mouseRay))
									{
										// For the bottom player a hit on the left collider is
										// correct when leftIsCorrect is set.
										if (GetEquation(bottomPlayerEquation).leftIsCorrect)
											OnCorrectAnswer(ref bottomPlayerScore, ref animateBottomScreenFlash, bottomButtonColoring, rightAnswerBottomAudioSource, rightAnswerTopSounds);
										else
											OnIncorrectAnswer(ref bottomPlayerScore, ref animateWrongAnswerFXBottom, bottomButtonColoring, wrongAnswerBottomAudioSource);
									}
									if (bottomRightAnswerCollider.bounds.IntersectRay(mouseRay))
									{
										if (GetEquation(bottomPlayerEquation).leftIsCorrect)
											OnIncorrectAnswer(ref bottomPlayerScore, ref animateWrongAnswerFXBottom, bottomButtonColoring, wrongAnswerBottomAudioSource);
										else
											OnCorrectAnswer(ref bottomPlayerScore, ref animateBottomScreenFlash, bottomButtonColoring, rightAnswerBottomAudioSource, rightAnswerTopSounds);
									}
									
									// After any answer, right or wrong, the index moves on and
									// only the "New" renderers are given the next equation while
									// ChangeEquation plays.
									bottomEquationAnimator.Play("ChangeEquation");
									bottomChoiceButtonsAnimator.Play("Answer");
									bottomPlayerEquation++;

									UpdateEquation(GetEquation(bottomPlayerEquation), bottomEquationNewDigits1, bottomEquationNewDigits2, bottomEquationNewMinus, bottomEquationNewMultiply, bottomEquationNewPlus, bottomEquationNewDivide);
									UpdateAnswer(GetEquation(bottomPlayerEquation), bottomAnswerLeftNewDigits, bottomAnswerRightNewDigits);
								}
							}
							
							//
							// Top player can always answer
							//
							if (topEquationAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
							{
								// A touch that misses both top colliders skips to the next touch.
								if (!topLeftAnswerCollider.bounds.IntersectRay(mouseRay) && !topRightAnswerCollider.bounds.IntersectRay(mouseRay))
									continue;
								
								if (topLeftAnswerCollider.bounds.IntersectRay(mouseRay))
								{
									// For the top player the mapping is reversed: a hit on the
									// left collider counts as wrong when leftIsCorrect is set, and
									// right when it is not.
									if (GetEquation(topPlayerEquation).leftIsCorrect)
										OnIncorrectAnswer(ref topPlayerScore, ref animateWrongAnswerFXTop, topButtonColoring, wrongAnswerTopAudioSource);
									else
										OnCorrectAnswer(ref topPlayerScore, ref animateTopScreenFlash, topButtonColoring, rightAnswerTopAudioSource, rightAnswerBottomSounds);
								}
								if (topRightAnswerCollider.bounds.IntersectRay(mouseRay))
								{
									if (GetEquation(topPlayerEquation).leftIsCorrect)
										OnCorrectAnswer(ref topPlayerScore, ref animateTopScreenFlash, topButtonColoring, rightAnswerTopAudioSource, rightAnswerBottomSounds);
									else
										OnIncorrectAnswer(ref topPlayerScore, ref animateWrongAnswerFXTop, topButtonColoring, wrongAnswerTopAudioSource);
								}


								topEquationAnimator.Play("ChangeEquation");
								topChoiceButtonsAnimator.Play("Answer");
								// Because the list is shared, this either reuses an equation the
								// bottom player has already reached or creates it at the current
								// difficulty.
								topPlayerEquation++;
								
								UpdateEquation(GetEquation(topPlayerEquation), topEquationNewDigits1, topEquationNewDigits2, topEquationNewMinus, topEquationNewMultiply, topEquationNewPlus, topEquationNewDivide);
								UpdateAnswer(GetEquation(topPlayerEquation), topAnswerLeftNewDigits, topAnswerRightNewDigits);
								
							}
						}
					}
				}

				break;

			case GameBaseView.State.Winner:
				gameWinnerView.Update();

				break;
				
			case State.EndGame:
				Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
				
				// The ray comes from the mouse position, not from touches, and is passed with both
				// victory counts.
				gameEndGameView.Update(ray, topPlayerVictories, bottomPlayerVictories);

				break;
		}
	}

	protected override void internalLateUpdate()
	{
		//Moving the clockProgress object adjusts where the red spectrums are positioned on this.
		if (GetState() == GameBaseView.State.InGame)
			clockProgress.transform.localPosition = new Vector3(0.0f, 0.0f, Mathf.Max((GetMaxPlayTime() - time) / GetMaxPlayTime() - 1.0f, -1.0f));
		else if (GetState() == GameBaseView.State.Winner)
			clockProgress.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		else
			clockProgress.transform.localPosition = Vector3.zero;
	}

	private float GetMaxPlayTime()
	{
		// Each round is one second longer per victory so far, from 15 seconds up to 30. With 3 and
		// 2 victories the round is 20 seconds, and from 15 total victories on it stays at 30.
		return Mathf.Min(30.0f, 15.0f + topPlayerVictories + bottomPlayerVictories);	
	}
	
	private float GetTimeLeft()
	{
		// While the scores are tied the time left never drops below 1, which keeps the clock from
		// ending a drawn round. With a 20-second limit and time = 22, a tie gives 1 and a lead
		// gives -2.
		if (GetTopPlayerScore() == GetBottomPlayerScore())
			return Mathf.Max(GetMaxPlayTime() - time, 1.0f);
		return GetMaxPlayTime() - time;
	}

	private void RandomizeBackgroundColor()
	{
		// Random.Range with ints excludes 10, so the offset is one of 0.0, 0.1 … 0.9.
		colorOffset = new Vector2(Random.Range(0, 10) / 10.0f, 0.0f);
		backgroundColors.material.mainTextureOffset = colorOffset;
		endGameTopCup.material.SetTextureOffset("_MainTex2", colorOffset);
		endGameBottomCup.material.SetTextureOffset("_MainTex2", colorOffset);
	}
	
	//Both players share the same list of equations, new ones are generated on demand with the current difficulty.
	public MR_Equation GetEquation(int iEquation)
	{
		if (iEquation > equations.Count)
		{
			equations.Add(new MR_Equation(difficulty));
		}
		return equations[iEquation-1] as MR_Equation;
	}
	
	public void UpdateEquation(MR_Equation iEquation, Renderer[] iEquationDigits1, Renderer[] iEquationDigits2, Renderer iEquationMinus, Renderer iEquationMultiply, Renderer iEquationPlus, Renderer iEquationDivide)
	{
		SharedFunctions.SplitDigit(iEquation.firstNumber, iEquationDigits1, true, true);
		SharedFunctions.SplitDigit(iEquation.secondNumber, iEquationDigits2, false, true);
		
		// Exactly one operator renderer is active, the one matching mathAction.
		iEquationMinus.gameObject.SetActive(iEquation.mathAction == MR_MathLogic.MathAction.Substraction);
		iEquationMultiply.gameObject.SetActive(iEquation.mathAction == MR_MathLogic.MathAction.Multiplication);
		iEquationPlus.gameObject.SetActive(iEquation.mathAction == MR_MathLogic.MathAction.Addition);
		iEquationDivide.gameObject.SetActive(iEquation.mathAction == MR_MathLogic.MathAction.Division);
	}
	
	public void UpdateAnswer(MR_Equation iEquation, Renderer[] iLeftAnswerDigits, Renderer[] iRightAnswerDigits)
	{	
		// The left answer shows the correct result when leftIsCorrect is set, and the right answer
		// always shows the other result.
		SharedFunctions.SplitDigit(iEquation.leftIsCorrect ? iEquation.correctResult : iEquation.inCorrectResult, iLeftAnswerDigits, false, true);
		SharedFunctions.SplitDigit(iEquation.leftIsCorrect ? iEquation.inCorrectResult : iEquation.correctResult, iRightAnswerDigits, true, true);
	}
	
	//Slides background line depending on who has the most points, how far it slides depends on the difference between the points
	private float GetBackgroundLinePosition()
	{
		float caseValue = 0.0f;
		float maxValue = 4.0f;
		float dampen = 0.75f;
		
		// The sign is +1 when top leads, -1 when bottom leads and 0 on a tie.
		if (topPlayerScore > bottomPlayerScore)
			caseValue = 1.0f;
		if (topPlayerScore < bottomPlayerScore)
			caseValue = -1.0f;

		if (GetState() == State.Intro)
			return 0.0f;
		if (GetState() == State.InGame)
			return caseValue * maxValue * (1.0f - Mathf.Pow(dampen, Mathf.Abs(topPlayerScore - bottomPlayerScore)));
		// Outside Intro and InGame the line goes all the way to ±4 for the leader, or to 0 on a
		// tie.
		if (topPlayerScore > bottomPlayerScore)
			return maxValue;
		if (topPlayerScore < bottomPlayerScore)
			return -maxValue;
		return 0.0f;
	}
	
	private void AnimateScreenFlash(ref bool iAnimateFlash, Renderer iScreenFlash, float iTargetUValue)
	{
		if (iAnimateFlash)
		{
			// Each frame the U offset moves a share of deltaTime*4 of the remaining distance
			// toward the target, so it only gets close and never reaches it.
			iScreenFlash.material.mainTextureOffset = new Vector2(Mathf.Lerp(iScreenFlash.material.mainTextureOffset.x, iTargetUValue, Time.deltaTime*4.0f), iScreenFlash.material.mainTextureOffset.y);
			// The targets are negative, so this checks for reaching 90% of the way: -1.8 for a
			// target of -2. The flash then snaps back to 0 and stops.
			if (iScreenFlash.material.mainTextureOffset.x <= iTargetUValue * 0.9f)
			{
				iScreenFlash.material.mainTextureOffset = new Vector2(0.0f, 0.0f);
				iAnimateFlash = false;
			}
		}
	}
	
	//Score, difficulty and effects on right or wrong answers
	private void OnCorrectAnswer(ref int playerScore, ref bool animateScreenFlash, Renderer[] buttonColoring, AudioSource rightAnswerAudioSource, AudioClip[] righAnswerSounds)
	{
		mainController.GiveCoins(1);
		playerScore += 1;
		animateScreenFlash = true;
		// Difficulty rises by 0.01 per correct answer up to 1, so 100 straight correct answers
		// take it from 0 to 1.
		difficulty = Mathf.Min(difficulty + 0.01f, 1.0f);
		// Random.Range excludes the upper bound, so any clip can be picked; the array must not be
		// empty.
		rightAnswerAudioSource.PlayOneShot(righAnswerSounds[Random.Range(0, righAnswerSounds.Length)]);

		foreach(Renderer buttonColor in buttonColoring)
			buttonColor.material.color = buttonCorrectColor;
	}
	
	private void OnIncorrectAnswer(ref int playerScore, ref bool animateWrongAnswerFX, Renderer[] buttonColoring, AudioSource wrongAnswerAudioSource)
	{
		playerScore -= 1;
		animateWrongAnswerFX = true;
		// A wrong answer lowers difficulty twice as much as a right one raises it, down to 0. No
		// coins are given for it.
		difficulty = Mathf.Max(difficulty - 0.02f, 0.0f);
		wrongAnswerAudioSource.Play();

		foreach(Renderer buttonColor in buttonColoring)
			buttonColor.material.color = buttonIncorrectColor;
	}

	public override void OnEndGameOutroComplete ()
	{
		gameEndGameView.OnEndGameOutroComplete();
	}

	public override void OnEndGameIntroComplete (){
	
		gameEndGameView.OnEndGameIntroComplete();
	}

}
