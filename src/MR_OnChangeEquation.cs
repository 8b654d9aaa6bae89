/*
 * When an animator enters the state that uses this behaviour, it refreshes the equation and answer
 * digits for the top player if the animator is the top choice buttons animator, or for the bottom
 * player otherwise.
 */
using UnityEngine;

public class MR_OnChangeEquation : StateMachineBehaviour
{
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		// The controller is looked up by tag on every state entry, so an object tagged
		// MainController that carries that component must exist at that time.
		MainController mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		
		// Only the top animator is checked by reference, and any other animator using this
		// behaviour falls through to the bottom player's fields.
		if( mainController.mathReactorView.topChoiceButtonsAnimator == animator )
		{
			// The equation is looked up from the top player's current value and then passed along
			// with the top digit displays and the four operator objects for minus, multiply, plus
			// and divide.
			mainController.mathReactorView.UpdateEquation( 
														  mainController.mathReactorView.GetEquation( mainController.mathReactorView.GetTopPlayerEquation() ),
														  mainController.mathReactorView.topEquationDigits1, 
														  mainController.mathReactorView.topEquationDigits2, 
														  mainController.mathReactorView.topEquationMinus,														  
														  mainController.mathReactorView.topEquationMultiply,														  
														  mainController.mathReactorView.topEquationPlus,														  
														  mainController.mathReactorView.topEquationDivide
														  );
			
			// The equation is looked up a second time to fill the left and right answer digits for
			// the top player.
			mainController.mathReactorView.UpdateAnswer( mainController.mathReactorView.GetEquation( mainController.mathReactorView.GetTopPlayerEquation() ), mainController.mathReactorView.topAnswerLeftDigits, mainController.mathReactorView.topAnswerRightDigits );
			
		}
		else
		{
			// The same refresh for the bottom player, with each top field replaced by its bottom
			// counterpart, in the same argument order.
			mainController.mathReactorView.UpdateEquation( 
														  mainController.mathReactorView.GetEquation( mainController.mathReactorView.GetBottomPlayerEquation() ),
														  mainController.mathReactorView.bottomEquationDigits1, 
														  mainController.mathReactorView.bottomEquationDigits2, 
														  mainController.mathReactorView.bottomEquationMinus,														  
														  mainController.mathReactorView.bottomEquationMultiply,														  
														  mainController.mathReactorView.bottomEquationPlus,														  
														  mainController.mathReactorView.bottomEquationDivide);
			
			// The bottom player's answer digits are filled from the same equation lookup.
			mainController.mathReactorView.UpdateAnswer( mainController.mathReactorView.GetEquation( mainController.mathReactorView.GetBottomPlayerEquation() ), mainController.mathReactorView.bottomAnswerLeftDigits, mainController.mathReactorView.bottomAnswerRightDigits );
		}
	}
}
