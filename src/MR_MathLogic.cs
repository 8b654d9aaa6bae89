/*
 * Picks one of the four operations with equal chance and generates operands scaled by difficulty,
 * with the result returned through out parameters.
 */
using UnityEngine;

public class MR_MathLogic {

    public enum MathAction
    {
        Addition,
        Substraction,
        Multiplication,
        Division
    }

    public static void GetRandomEquation(float iDifficulty, int iMinValue, int iMaxValue, out MathAction oSelectedAction, out int oFirstNumber, out int oSecondNumber, out int oResult)
    {
        int actionNumber = Random.Range(0, 4);
        // actionNumber is 0 to 3, because Random.Range's integer maximum is exclusive, and each
        // value maps to the enum in declaration order.
        oSelectedAction = (actionNumber == 0) ? MathAction.Addition : ((actionNumber == 1) ? MathAction.Substraction : ((actionNumber == 2) ? MathAction.Multiplication : MathAction.Division));

        switch (oSelectedAction)
        {
            case MathAction.Addition:

                // The operand bound is round(d*(20-min)+min). With min 4, difficulty 0 gives 4 and
                // difficulty 1 gives 20. For example, d=0.5 gives 12, so operands are 0 to 11.
                oFirstNumber = Random.Range(0, Mathf.RoundToInt(iDifficulty * (20f - iMinValue) + iMinValue));
                // The second operand stays below iMaxValue minus the first, so the sum is at most
                // iMaxValue-1.
                oSecondNumber = Random.Range(0, Mathf.Min(Mathf.RoundToInt(iDifficulty * (20f - iMinValue) + iMinValue), iMaxValue - oFirstNumber));
                oResult = oFirstNumber + oSecondNumber;
                break;

            case MathAction.Substraction:
                oFirstNumber = Random.Range(1, Mathf.RoundToInt(iDifficulty * (20f - iMinValue) + iMinValue));
                // The second operand is below the first, so the difference is at least 1.
                oSecondNumber = Random.Range(0, Mathf.Min(Mathf.RoundToInt(iDifficulty * (20f - iMinValue) + iMinValue), oFirstNumber));
                oResult = oFirstNumber - oSecondNumber;
                break;

            case MathAction.Multiplication:
                // Multiplication and division use the smaller base of 10, so with min 4 and d=0.5
                // the bound is 7.
                oFirstNumber = Random.Range(1, Mathf.RoundToInt(iDifficulty * (10f - iMinValue) + iMinValue));
                oSecondNumber = Random.Range(0, Mathf.Min(Mathf.RoundToInt(iDifficulty * (10f - iMinValue) + iMinValue), iMaxValue / oFirstNumber));
                oResult = oFirstNumber * oSecondNumber;
                break;

            default:
                // The dividend is built as divisor times quotient, so the division always comes
                // out exact, and the quotient is at least 1.
                int divisor = Random.Range(1, Mathf.RoundToInt(iDifficulty * (10f - iMinValue) + iMinValue));
                int quotient = Random.Range(1, Mathf.Min(Mathf.RoundToInt(iDifficulty * (10f - iMinValue) + iMinValue), iMaxValue / divisor));
                int dividend = divisor * quotient;

                oFirstNumber = dividend;
                oSecondNumber = divisor;
                oResult = quotient;
                break;
        }
    }
}
