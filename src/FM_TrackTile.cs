/*
 * Drives the visuals of one track tile. SetTileType picks which child objects are shown, what
 * colour the track strip gets and which animation clip plays. Child objects are looked up by name
 * once in baseAwake, and the tile then starts in the Empty state. UpdateEquation only draws a new
 * random equation into fields. Nothing on screen changes until SetTileType is called with InActive
 * or Active, the only states that call ShowEquation.
 */
using UnityEngine;

public class FM_TrackTile : InstantiateModel
{
    /*
    
        This class controls a single tile on the track.
        It has a number of different visual states like: Empty, Start, InActive, Active, Correct, Incorrect.
        
        It hold an equation for as long as its Tiletype is not Empty or Start and it can generate new equations on the fly.
         
    */
    
    private MainController mainController;

    /// <summary>
    /// Each number gets two digit renderers, and the coin has separate single-digit and two-digit
    /// renderer sets. SetCoinNumber chooses between the coin sets by the size of the value.
    /// </summary>
    private Renderer[] firstNumberDigits, secondNumberDigits, coinSingleDigit, coinDoubleDigit;
    private GameObject plusSign, minusSign, divisionSign, multiplicationSign, correctSign, incorrectSign, trackColor, start, countdown, correctSignMask;

    /// <summary>
    /// These fields stay at their default values until UpdateEquation first runs. ShowEquation
    /// reads them without checking, so it draws those defaults if called earlier.
    /// </summary>
    private int firstNumber;
    private int secondNumber;
    private int result;
    private MR_MathLogic.MathAction mathAction;

    public Color inActiveColor, activeColor, correctColor, incorrectColor;

    public enum Type {Empty, Start, InActive, Active, Correct, Incorrect, Missed};
    private Type type;

    // ============================================================================
    //  Get
    // ============================================================================

    public int GetResult()
    {
        return result;
    }

    public Type GetTileType()
    {
        return type;
    }
    // ============================================================================
    //  Private
    // ============================================================================
    protected override void baseAwake()
    {
        // Every lookup here depends on exact child names and paths. If Transform.Find returns null
        // for a renamed child, the chained GetComponent or gameObject access throws.
        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();

        firstNumberDigits   = new Renderer[2];
        secondNumberDigits  = new Renderer[2];

        firstNumberDigits[0]                   = model.transform.Find("Digit1")                                   .GetComponent<Renderer>();
        firstNumberDigits[1]                   = model.transform.Find("Digit2")                                   .GetComponent<Renderer>();
        secondNumberDigits[0]                  = model.transform.Find("Digit3")                                   .GetComponent<Renderer>();
        secondNumberDigits[1]                  = model.transform.Find("Digit4")                                   .GetComponent<Renderer>();

        plusSign                               = model.transform.Find("Plus")                                     .gameObject;
        minusSign                              = model.transform.Find("Minus")                                    .gameObject;
        divisionSign                           = model.transform.Find("Division")                                 .gameObject;
        multiplicationSign                     = model.transform.Find("Multiplication")                           .gameObject;
        correctSign                            = model.transform.Find("CorrectNode")                              .gameObject;
        incorrectSign                          = model.transform.Find("IncorrectNode")                            .gameObject;
        trackColor                             = model.transform.Find("TrackTile/TrackColor")                     .gameObject;
        start                                  = model.transform.Find("TrackTile/StartTile")                      .gameObject;
        countdown                              = model.transform.Find("Countdown")                                .gameObject;

        coinSingleDigit = new Renderer[1];
        // The coin digits sit under CorrectNode, which is the correctSign object. Hiding
        // correctSign therefore hides them as well, even though HideAll never touches them
        // directly.
        coinSingleDigit[0] = model.transform.Find("CorrectNode/CoinIconSilver/SingleDigit")                       .GetComponent<Renderer>();

        coinDoubleDigit = new Renderer[2];
        coinDoubleDigit[0] = model.transform.Find("CorrectNode/CoinIconSilver/DoubleDigit1")                       .GetComponent<Renderer>();
        coinDoubleDigit[1] = model.transform.Find("CorrectNode/CoinIconSilver/DoubleDigit2")                       .GetComponent<Renderer>();
        correctSignMask                        = model.transform.Find("CorrectNode/CorrectMask")                 .gameObject;


        // Stopping the Animation first keeps the new tile idle. SetTileType must come after all
        // the lookups above, because its call to HideAll dereferences each of these references.
        model.GetComponent<Animation>().Stop();
        SetTileType(Type.Empty);
    }


    // ============================================================================
    //  Update
    // ============================================================================

    void Update()
    {
        switch (type)
        {
            case (Type.Empty):
            break;
            case (Type.Start):
            break;
            case (Type.InActive):
            break;
            case (Type.Active):
            break;
            case (Type.Correct):
            break;
            case (Type.Incorrect):
            break;
        }
    }

    // ============================================================================
    //  Public
    // ============================================================================

    public void SetTileType(Type iType)
    {
        // Each call first hides every state-dependent child, so nothing from the previous state
        // stays visible. Each case then turns back on only what its state needs.
        type = iType;
        HideAll();

        switch (type)
        {
            // Empty and InActive both use inActiveColor, but only InActive also shows the
            // equation.
            case (Type.Empty):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = inActiveColor;
            break;
            // Start leaves the track strip hidden and shows the start tile and countdown instead.
            case (Type.Start):
            start.SetActive(true);
            countdown.SetActive(true);
            model.GetComponent<Animation>().Play("countdown");
            break;
            case (Type.InActive):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = inActiveColor;
            ShowEquation();
            break;
            case (Type.Active):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = activeColor;
            ShowEquation();
            break;
            case (Type.Correct):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = correctColor;
            // The mask under CorrectNode is tinted with the same colour as the track, so the
            // correct marker matches the strip.
            correctSignMask.GetComponent<Renderer>().material.color = correctColor;
            correctSign.SetActive(true);
            model.GetComponent<Animation>().Play("correct");
            break;
            case (Type.Incorrect):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = incorrectColor;
            incorrectSign.SetActive(true);
            model.GetComponent<Animation>().Play("incorrect");
            break;
            // Missed looks like Incorrect, with the same marker and "incorrect" clip, but keeps
            // the strip in inActiveColor rather than incorrectColor.
            case (Type.Missed):
            trackColor.SetActive(true);
            trackColor.GetComponent<Renderer>().material.color = inActiveColor;
            incorrectSign.SetActive(true);
            model.GetComponent<Animation>().Play("incorrect");
            break;
        }
    }

    /// <summary>
    /// Neither correctSignMask nor the coin renderers are reset here. Their state persists across
    /// SetTileType calls except where hiding CorrectNode covers them.
    /// </summary>
    private void HideAll()
    {
        plusSign.SetActive(false);
        minusSign.SetActive(false);
        divisionSign.SetActive(false);
        multiplicationSign.SetActive(false);
        correctSign.SetActive(false);
        incorrectSign.SetActive(false);
        start.SetActive(false);
        trackColor.SetActive(false);
        countdown.SetActive(false);

        foreach(Renderer digit in firstNumberDigits)
        {
            digit.gameObject.SetActive(false);
        }
        foreach(Renderer digit in secondNumberDigits)
        {
            digit.gameObject.SetActive(false);
        }
    }
    public void UpdateEquation()
    {
        // The new operator, both operands and the result replace the old ones together. The
        // display still shows the previous equation until SetTileType(InActive) or
        // SetTileType(Active) runs again.
        MR_MathLogic.GetRandomEquation(mainController.fastMathView.GetDifficulty(), 4,100, 
            out mathAction, out firstNumber, out secondNumber, out result);
    }

    private void ShowEquation()
    {
        // Each sign is shown only when mathAction matches it, so exactly one of the four is
        // visible for any of these operations.
        plusSign.SetActive(mathAction == MR_MathLogic.MathAction.Addition? true: false);
        minusSign.SetActive(mathAction == MR_MathLogic.MathAction.Substraction? true : false);
        divisionSign.SetActive(mathAction == MR_MathLogic.MathAction.Division? true: false);
        multiplicationSign.SetActive(mathAction == MR_MathLogic.MathAction.Multiplication? true : false);

        // The two numbers pass different third arguments to SplitDigit, so the two calls are not
        // interchangeable.
        SharedFunctions.SplitDigit(firstNumber, firstNumberDigits, true, true);
        SharedFunctions.SplitDigit(secondNumber, secondNumberDigits, false, true);
    }

    public void SetCoinNumber(int iValue)
    {
        // Any value up to 9, including negative ones, takes the single-digit path. For example, 7
        // hides both double-digit renderers and writes into the one single-digit renderer, while
        // 12 hides the single-digit renderer and writes into the two-digit pair.
        if (iValue <= 9)
        {
            foreach (Renderer digit in coinDoubleDigit)
            {
                digit.gameObject.SetActive(false);
            }
            SharedFunctions.SplitDigit(iValue, coinSingleDigit, true, true);
        }
        else
        {
            // Only the unused renderer set is hidden explicitly. The set being written is left to
            // SplitDigit.
            coinSingleDigit[0].gameObject.SetActive(false);
            SharedFunctions.SplitDigit(iValue, coinDoubleDigit, true, true);
        }
    }

}
