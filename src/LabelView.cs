/*
 * Serializable settings for one text label drawn between two transforms through
 * SharedFunctions.Label. Both OnGUI overloads scale the font by sizeMultiplier: one multiplies a
 * scale given by the caller, the other uses SharedFunctions.GetFontScaleFactor.
 */
using UnityEngine;

[System.Serializable]
public class LabelView 
{
	public Transform topLeftNode;
	public Transform bottomRightNode;
	
	public Font font;
	
	public Color color;
	public TextAnchor aligment;

    public float sizeMultiplier = 1.0f;
    public float sizeMultiplieriPad = 1.0f;

	public void OnGUI( Camera iCamera, float iFontScale, string iText)
	{
		if ( SharedFunctions.IsIPAD() )
		{
			// When IsIPAD is true, sizeMultiplier itself is overwritten, so the change persists on
			// this instance.
			sizeMultiplier = sizeMultiplieriPad;
		}
		
		SharedFunctions.Label( iCamera, topLeftNode, bottomRightNode, iText, iFontScale*sizeMultiplier, color, font, aligment );
	}

	public void OnGUI( Camera iCamera, string iText)
	{
		if ( SharedFunctions.IsIPAD() )
		{
			sizeMultiplier = sizeMultiplieriPad;
		}
		
		SharedFunctions.Label( iCamera, topLeftNode, bottomRightNode, iText, SharedFunctions.GetFontScaleFactor( ) * sizeMultiplier, color, font, aligment );
	}
}
