/*
 * Cycles a renderer's texture through the frames, one step each time frameTime elapses, wrapping
 * back to the first.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
	public Renderer			mesh;
	public Texture2D[]		frames;
	public float			frameTime;
	private int				curFrame;
	private float			timeLeftToNextFrame;

	void Start()
	{
		mesh.material.mainTexture = frames[curFrame];
		timeLeftToNextFrame = frameTime;
	}

	void Update()
	{
		timeLeftToNextFrame -= Time.deltaTime;
		if(timeLeftToNextFrame <= 0)
		{
			// The countdown resets to a full frameTime instead of carrying the overshoot, so a
			// long frame advances only one frame.
			timeLeftToNextFrame = frameTime;
			curFrame++;
			if(curFrame >= frames.Length)
				curFrame = 0;
			
			mesh.material.mainTexture = frames[curFrame];
		}
	}
}
