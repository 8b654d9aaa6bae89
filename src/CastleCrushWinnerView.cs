/*
 * Shows the winner with white colors, then plays extra particles for each winning side. This
 * happens only when the win was not a wave; both sides may play when both flags are set.
 */
using UnityEngine;

[System.Serializable]
public class CastleCrushWinnerView : GameWinnerBaseView
{
    public ParticleSystem[] nonWaveBlueParticles;
    public ParticleSystem[] nonWaveRedParticles;

    public void ShowView(bool iWinnerBlue, bool iWinnerRed, bool iIsWave)
    {
        ShowView(iWinnerBlue, iWinnerRed, Color.white, Color.white);

        //play non-wave particles
        if (iWinnerBlue && !iIsWave)
        {
            foreach (ParticleSystem particle in nonWaveBlueParticles)
            {
                particle.Play();
            }
        }
        if (iWinnerRed && !iIsWave)
        {
            foreach (ParticleSystem particle in nonWaveRedParticles)
            {
                particle.Play();
            }
        }
    }
}
