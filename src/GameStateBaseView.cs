/*
 * Base for the phase views; it holds the GameBaseView they drive, which Init sets.
 */
using System;

public class GameStateBaseView
{
	[NonSerialized]
	public GameBaseView gameBaseView;
	
	public virtual void Init (GameBaseView iGameBaseView)
	{
		gameBaseView = iGameBaseView;
	}
}
