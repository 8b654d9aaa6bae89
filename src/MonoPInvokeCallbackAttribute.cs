using System;

/// <summary>
/// Attribute for methods that will be called by native code.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
	/// <summary>
	/// The type argument is accepted but not stored or used.
	/// </summary>
	public MonoPInvokeCallbackAttribute(Type type)
	{
	}
}
