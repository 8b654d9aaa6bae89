using UnityEngine;

/// <summary>
/// Touch queries that, in the editor, report a single touch driven by the left mouse button.
/// </summary>
public class InputTouchWrapper
{
	//=============================================================
	// Getters
	//=============================================================

	static public int GetTouchCount()
	{
		// The editor always reports one touch, so callers must read GetPosition or GetPhase to see
		// whether the button is actually held.
		return UnityEngine.Application.isEditor ? 1: Input.touchCount;
	}

	//=============================================================

	static public int GetFingerID( int iTouchNumber )
	{
		return UnityEngine.Application.isEditor ? 0 : Input.touches[iTouchNumber].fingerId;
	}

	//=============================================================

	static public UnityEngine.Vector2 GetPosition( int iTouchNumber )
	{
		// In the editor, an unpressed mouse gives Vector2.zero, which is indistinguishable from a
		// real touch at the screen's corner.
		return UnityEngine.Application.isEditor ? (Input.GetMouseButton( 0 ) ? new Vector2( Input.mousePosition.x, Input.mousePosition.y ) : UnityEngine.Vector2.zero) : Input.touches[iTouchNumber].position;
	}

	//=============================================================
	// HACKED: This will NOT work correctly, as we still have the information merged into one state (when using mouse, need to have it spread out over down, moved and up)
	//=============================================================
	static public TouchPhase GetPhase(int iTouchNumber)
	{
		if (UnityEngine.Application.isEditor == false)
		{
			return Input.touches[iTouchNumber].phase;
		}

		// we only use the down, up and update events - don't care about stationary
		if (Input.GetMouseButtonDown(0))
		{
			return TouchPhase.Began;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			return TouchPhase.Ended;
		}
		else if (Input.GetMouseButton(0))
		{
			return TouchPhase.Moved;
		}
		else
		{
			// Canceled stands in for "no touch" when the mouse is idle in the editor.
			return TouchPhase.Canceled;
		}
	}
}
