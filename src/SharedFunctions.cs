using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpers shared by every game: prefabs, analytics, digit displays, alpha, screen shapes, sounds,
/// vibration, text and IMGUI labels.
/// </summary>
public static class SharedFunctions
{
	/// <summary>
	/// Instantiates the prefab as a child of the parent, keeping the prefab's local transform.
	/// </summary>
	public static GameObject AttachPrefab(Transform iParent, GameObject iPrefab)
	{
		return Object.Instantiate(iPrefab, iParent);
	}

	//================================================================================
	// Analytics
	//================================================================================

	public static void LogFlurryEvent(string iEventName)
	{
		FlurryAndroid.logEvent(iEventName);
	}

	public static void LogFlurryEvent(string iEventName, string iKey, string iValue)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(iKey, iValue);
		FlurryAndroid.logEvent(iEventName, parameters);
	}

	public static void LogFlurryEvent(string iEventName, string iKey1, string iValue1, string iKey2, string iValue2)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(iKey1, iValue1);
		parameters.Add(iKey2, iValue2);
		FlurryAndroid.logEvent(iEventName, parameters);
	}

	//================================================================================
	// Digits
	//================================================================================

	/// <summary>
	/// Shows a number with one renderer per digit, eg. number 32 = 3 and 2, the first renderer
	/// holding the highest place. Each renderer's texture is a strip of the ten digits, so digit d
	/// sits at the horizontal offset d / 10. Only the lowest places of a longer number fit.
	/// iHideUnused: a number with fewer digits than renderers uses only as many renderers as it has
	/// digits, the last ones when iAlignRight and the first ones otherwise, and the rest are hidden;
	/// without it every renderer is used, with leading zeros.
	/// </summary>
	public static void SplitDigit(int iValue, Renderer[] iDigits, bool iAlignRight = false, bool iHideUnused = false)
	{
		string digits = Mathf.Abs(iValue).ToString();
		int used = iHideUnused ? Mathf.Min(digits.Length, iDigits.Length) : iDigits.Length;
		digits = digits.PadLeft(used, '0');
		digits = digits.Substring(digits.Length - used);
		int first = iAlignRight ? iDigits.Length - used : 0;

		for (int i = 0; i < iDigits.Length; i++)
		{
			bool isUsed = i >= first && i < first + used;
			iDigits[i].gameObject.SetActive(isUsed);
			if (isUsed)
			{
				iDigits[i].material.mainTextureOffset = new Vector2((digits[i - first] - '0') * 0.1f, iDigits[i].material.mainTextureOffset.y);
			}
		}
	}

	//================================================================================
	// Rendering
	//================================================================================

	public static void SetAlpha(this Renderer iRenderer, float iAlpha)
	{
		Color color = iRenderer.material.color;
		color.a = iAlpha;
		iRenderer.material.color = color;
	}

	public static void SetRenderingEnabled(Renderer[] iRenderers, bool iEnabled)
	{
		foreach (Renderer renderer in iRenderers)
		{
			renderer.enabled = iEnabled;
		}
	}

	/// <summary>
	/// Sets the layer of the object and of all its children.
	/// </summary>
	public static void SetLayer(GameObject iObject, int iLayer)
	{
		iObject.layer = iLayer;
		foreach (Transform child in iObject.transform)
		{
			SetLayer(child.gameObject, iLayer);
		}
	}

	/// <summary>
	/// Poses the object at that time of the clip without playing it.
	/// </summary>
	public static void SampleAnimation(Animation iAnimation, string iClipName, float iTime)
	{
		AnimationState state = iAnimation[iClipName];
		state.enabled = true;
		state.weight = 1;
		state.time = iTime;
		iAnimation.Sample();
		state.enabled = false;
	}

	//================================================================================
	// Screen
	//================================================================================

	/// <summary>
	/// Tablet layout: a screen close to 4:3.
	/// </summary>
	public static bool IsIPAD()
	{
		return GetScreenRatio() < 1.5f;
	}

	/// <summary>
	/// Tall phone: a screen of 16:9 or taller.
	/// </summary>
	public static bool IsIphone5()
	{
		return GetScreenRatio() >= 1.7f;
	}

	private static float GetScreenRatio()
	{
		return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
	}

	/// <summary>
	/// A length as a share of the screen's shorter side.
	/// </summary>
	public static float GetScreenSquareSize(float iShare)
	{
		return iShare * Mathf.Min(Screen.width, Screen.height);
	}

	/// <summary>
	/// Font scale against a screen whose shorter side is 640 pixels.
	/// </summary>
	public static float GetFontScaleFactor()
	{
		return Mathf.Min(Screen.width, Screen.height) / 640.0f;
	}

	public static string GetPlatfromName()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
	}

	//================================================================================
	// Sound and vibration
	//================================================================================

	public static void PlayOneShot(AudioSource iSource, AudioClip iClip, float iVolume = 1.0f)
	{
		if (ApplicationSettings.IsSoundsEnabled())
		{
			iSource.PlayOneShot(iClip, iVolume);
		}
	}

	public static void Vibrate()
	{
		if (ApplicationSettings.IsVibrationEnabled())
		{
			Handheld.Vibrate();
		}
	}

	//================================================================================
	// Text
	//================================================================================

	/// <summary>
	/// Each key is also its fallback text; the game ships no other language.
	/// </summary>
	public static string GetLocalizedString(string iKey, string iDefault)
	{
		return iDefault;
	}

	/// <summary>
	/// Draws text in the screen rectangle between two world anchors seen through the camera.
	/// </summary>
	public static void Label(Camera iCamera, Transform iTopLeft, Transform iBottomRight, string iText, float iScale, Color iColor, Font iFont, TextAnchor iAlignment)
	{
		Label(GetScreenRect(iCamera, iTopLeft, iBottomRight), iText, iScale, iColor, iFont, iAlignment);
	}

	public static void Label(Camera iCamera, Transform iTopLeft, Transform iBottomRight, string iText, float iScale, GUISkin iSkin)
	{
		GUIStyle style = new GUIStyle(iSkin.label);
		style.fontSize = Mathf.RoundToInt((style.fontSize > 0 ? style.fontSize : kBaseFontSize) * iScale);
		GUI.Label(GetScreenRect(iCamera, iTopLeft, iBottomRight), iText, style);
	}

	public static void Label(Rect iRect, string iText, float iScale, Color iColor, Font iFont, TextAnchor iAlignment)
	{
		GUIStyle style = new GUIStyle(GUI.skin.label);
		style.font = iFont;
		style.fontSize = Mathf.RoundToInt(kBaseFontSize * iScale);
		style.normal.textColor = iColor;
		style.alignment = iAlignment;
		style.wordWrap = true;
		GUI.Label(iRect, iText, style);
	}

	private const int kBaseFontSize = 24;

	/// <summary>
	/// GUI rectangles count y from the top of the screen, screen points from the bottom.
	/// </summary>
	private static Rect GetScreenRect(Camera iCamera, Transform iTopLeft, Transform iBottomRight)
	{
		Vector3 topLeft = iCamera.WorldToScreenPoint(iTopLeft.position);
		Vector3 bottomRight = iCamera.WorldToScreenPoint(iBottomRight.position);
		return new Rect(topLeft.x, Screen.height - topLeft.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
	}
}
