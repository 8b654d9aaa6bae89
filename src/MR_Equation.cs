/*
 * Builds one random quiz equation, along with a wrong answer that differs from the correct one and
 * a random choice of which side shows the correct answer.
 */
using UnityEngine;

public class MR_Equation
{
	public MR_MathLogic.MathAction mathAction;
	
	public int firstNumber;
	public int secondNumber;
	
	public int correctResult;
	public int inCorrectResult;
	public bool  leftIsCorrect;
	
	public MR_Equation( float iDifficulty)
	{
		MR_MathLogic.GetRandomEquation( iDifficulty, 4, 100, out mathAction, out firstNumber, out secondNumber, out correctResult );
		
		inCorrectResult = correctResult;
		
		float factor = 0.25f;
		
		// The wrong answer is drawn from round(c*f) up to round(c*(1+f)), clamped to the range 0
		// to 99. For c=20 and f=0.25 this gives 5 to 24, and each retry widens f by 10 percent.
		while( inCorrectResult == correctResult )
		{
			inCorrectResult = Random.Range(Mathf.Max(0,Mathf.RoundToInt((correctResult > 0 ? correctResult : 1) * factor)), Mathf.Min(99,Mathf.RoundToInt((correctResult > 0 ? correctResult : 1) * (1+factor))));
			factor *= 1.1f;
		}
		
		leftIsCorrect = Random.value <= 0.5f ? true : false;
	}
}
