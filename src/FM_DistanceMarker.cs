/*
 * Labels a distance marker with its own position. On Awake it collects three digit renderers on
 * each side and shows round(z / 4) on both sides through SharedFunctions.SplitDigit; for example,
 * z = 100 shows 25.
 */
using UnityEngine;

public class FM_DistanceMarker : MonoBehaviour
{
	private Renderer[] leftDigits;
	private Renderer[] righDigits;

	void Awake() {

		leftDigits = new Renderer[3];
		righDigits = new Renderer[3];
		
		for (int i = 1; i <= 3; i ++)
		{
			leftDigits[i - 1] = transform.Find("DistanceMarker/DistanceMarkerLeftDigit" + i.ToString()).GetComponent<Renderer>();
			righDigits[i - 1] = transform.Find("DistanceMarker/DistanceMarkerRightDigit" + i.ToString()).GetComponent<Renderer>();
		}
		
		SharedFunctions.SplitDigit(Mathf.RoundToInt(transform.localPosition.z / 4.0f), leftDigits, true, true);
		SharedFunctions.SplitDigit(Mathf.RoundToInt(transform.localPosition.z / 4.0f), righDigits, true, true);
			
	}
}
