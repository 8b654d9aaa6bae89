/*
 * Shows a reward amount on a coin model and removes the whole drop when the coin model's default
 * animation clip ends.
 */
using UnityEngine;

public class TB_CoinDrop : MonoBehaviour
{
    public GameObject coinSilverPrefab;

    private GameObject coinModel;

    public void Init(int iReward)
    {
        coinModel = SharedFunctions.AttachPrefab(transform, coinSilverPrefab);

        // Amounts under 10 use the single centred digit and hide the pair. Larger amounts use the
        // Digit1 and Digit2 renderers and hide DigitSingle.
        Renderer[] digits = new Renderer[(iReward < 10 ? 1 : 2)];

        if (iReward < 10)
        {
            digits[0] = coinModel.transform.Find("Coin/DigitSingle").GetComponent<Renderer>();
            coinModel.transform.Find("Coin/Digit1").gameObject.SetActive(false);
            coinModel.transform.Find("Coin/Digit2").gameObject.SetActive(false);
        }
        else
        {
            digits[0] = coinModel.transform.Find("Coin/Digit1").GetComponent<Renderer>();
            digits[1] = coinModel.transform.Find("Coin/Digit2").GetComponent<Renderer>();

            coinModel.transform.Find("Coin/DigitSingle").gameObject.SetActive(false);
        }

        SharedFunctions.SplitDigit(iReward, digits, false, true);

        // The drop's lifetime equals the length of the coin model's default clip.
        Destroy(gameObject, coinModel.GetComponent<Animation>()[coinModel.GetComponent<Animation>().clip.name].length);
    }
}
