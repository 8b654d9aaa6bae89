/*
 * Skinned variant of the label. It draws text between two transforms with a GUISkin, scaling by
 * GetFontScaleFactor times sizeMultiplier, which is overwritten by sizeMultiplieriPad whenever
 * IsIPAD is true.
 */
using UnityEngine;

[System.Serializable]
public class LabelViewSkinned 
{
	public Transform topLeftNode;
	public Transform bottomRightNode;

	public GUISkin skin;

    public float sizeMultiplier = 1.0f;
    public float sizeMultiplieriPad = 1.0f;

	public void OnGUI( Camera iCamera, string iText)
	{		
		if ( SharedFunctions.IsIPAD() )
		{
			sizeMultiplier = sizeMultiplieriPad;
		}

		SharedFunctions.Label( iCamera, topLeftNode, bottomRightNode, iText, SharedFunctions.GetFontScaleFactor( ) * sizeMultiplier, skin );
	}
}
