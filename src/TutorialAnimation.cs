/// <summary>
/// Creates a soccer ball from the prefab and parents it under the dummy matching "Ball1" or
/// "Ball2"; any other name leaves the ball unparented.
/// </summary>
public class TutorialAnimation : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject soccerBallPrefab;
	public UnityEngine.GameObject ball1Dummy;
	public UnityEngine.GameObject ball2Dummy;
	void InstantiateSoccerBall(string iBallName)
	{
		UnityEngine.GameObject ball = UnityEngine.Object.Instantiate(soccerBallPrefab) as UnityEngine.GameObject;
		if (iBallName == "Ball1")
		{
			ball.transform.parent = ball1Dummy.transform;	
		}
		
		if (iBallName == "Ball2")
		{
			ball.transform.parent = ball2Dummy.transform;	
		}		
	}
}
