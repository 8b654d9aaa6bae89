/*
 * Checks how SharedFunctions.SplitDigit shows a number across a row of digit renderers, reading
 * each digit back from its texture offset.
 */
using UnityEngine;
using Xunit;

public class SharedFunctionsTests
{
	static Renderer[] Digits(int count)
	{
		Renderer[] digits = new Renderer[count];
		for (int i = 0; i < count; i++)
			digits[i] = new GameObject("digit" + i).AddComponent<Renderer>();
		return digits;
	}

	/// <summary>
	/// A hidden renderer reads "_"; otherwise the digit is the offset's x times ten, rounded, so
	/// 0.3 gives '3'.
	/// </summary>
	static string Shown(Renderer[] digits)
	{
		string shown = "";
		foreach (Renderer r in digits)
			shown += r.gameObject.activeSelf ? ((char)('0' + Mathf.RoundToInt(r.material.mainTextureOffset.x * 10))).ToString() : "_";
		return shown;
	}

	[Fact]
	public void SplitDigitPutsOneDigitOnEachRenderer()
	{
		Renderer[] digits = Digits(3);
		// With these flags the digits align right and the unused leading renderer is hidden. The
		// next call aligns them left; the defaults pad with zeros; a number too long keeps its
		// last digits.
		SharedFunctions.SplitDigit(32, digits, true, true);
		Assert.Equal("_32", Shown(digits));
		SharedFunctions.SplitDigit(32, digits, false, true);
		Assert.Equal("32_", Shown(digits));
		SharedFunctions.SplitDigit(7, digits);
		Assert.Equal("007", Shown(digits));
		SharedFunctions.SplitDigit(1234, digits, true, true);
		Assert.Equal("234", Shown(digits));
	}
}
