/*
 * Runs a two-player castle match. Each frame it turns finger touches into grabs of balloons and
 * resources, then sets spawn chances from the two castles' average health, and ends the match as
 * soon as a castle is destroyed. A castle's loss gives the other player a point; losing both at
 * once is a draw that counts toward an achievement. Match end switches to a one-time sound and
 * writes both players' scores.
 */
using UnityEngine;

public class MainController_FingerCastle : MainController
{
    public	Texture2D					redPlayerFlag;
    public	Texture2D					bluePlayerFlag;
    public	Texture2D					natureFlag;
    public	GameObject					winnerFlag;
    public  Castle                      blueCastle;
	public 	Castle						redCastle;
    public  AudioClip                   matchEndSound;
    public  Renderer[]                  redPlayerScoreBoard;
    public  Renderer[]                  bluePlayerScoreBoard;

    protected override void internalStart()
    {
        audio.enabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
    }

    protected override void internalUpdate()
    {
        // While the end-game buttons animate, no input, spawning or win checks run.
        if(endGameButtons.animation.isPlaying)
            return;

        ProcessFingerTouch();
        UpdateSpawnerLogic();

        // Both castles down in the same frame is checked first, so it counts as a draw instead of
        // a win.
        if(blueCastle.IsDestroyed() && redCastle.IsDestroyed())
            NatureWins();
        else if(blueCastle.IsDestroyed())
            RedPlayerWins();
        else if(redCastle.IsDestroyed())
            BluePlayerWins();
    }

    protected override void OnTutorialEnd()
    {
        base.OnTutorialEnd();
        blueCastle.Reset();
        redCastle.Reset();
    }

    public override string GetGameName()                { return "CastleCrush"; }

    public override void OnMatchEnd(bool iIsHighscore = false)
    {
        base.OnMatchEnd(iIsHighscore);
        // Swapping the clip only once keeps repeated match ends from restarting the sound.
        if(audio.clip != matchEndSound)
        {
            audio.clip = matchEndSound;
            audio.loop = false;

            if (PlayerPrefs.GetInt("OptionsSound", 1) == 1)
            {
                audio.Play();
            }
        }
        SharedFunctions.SplitDigit(GetBluePlayerScore(), bluePlayerScoreBoard, false, true);
        SharedFunctions.SplitDigit(GetRedPlayerScore(), redPlayerScoreBoard, true, true);
    }

    private void ProcessFingerTouch()
    {
        foreach(var fingerData in fingerManager.fingersData)
        {
            // Touching a large balloon or resource held by another finger makes that finger drop
            // it, and this finger does not grab it; otherwise this finger grabs it.
            if(fingerData.hits != null &&
                (fingerData.hits.tag == "LargeBalloon" ||
                fingerData.hits.tag == "Resource") &&
                fingerData.attachedGO == null)
            {
                var isGrabedByAnother = false;
                foreach(var f in fingerManager.fingersData)
                    if(f.attachedGO == fingerData.hits)
                    {
                        f.Release(0f);
                        isGrabedByAnother = true;
                    }

                if(!isGrabedByAnother)
                    fingerData.Attach(fingerData.hits);
            }

            // Touching a small balloon held by another finger releases and destroys it, and the
            // return skips the remaining fingers for this frame.
            if(fingerData.hits != null && fingerData.hits.tag == "Balloon" && fingerData.attachedGO == null)
            {
                foreach(var f in fingerManager.fingersData)
                    if(f.attachedGO == fingerData.hits)
                    {
                        f.Release(float.PositiveInfinity);
                        Destroy(fingerData.hits);
                        return;
                    }

                fingerData.Attach(fingerData.hits);
            }
        }
    }

    public void BluePlayerWins()
    {
        SetBluePlayerScore(GetBluePlayerScore() + 1);
        winnerFlag.renderer.material.mainTexture = bluePlayerFlag;
        OnMatchEnd(false);
    }

    public void NatureWins()
    {
        winnerFlag.renderer.material.mainTexture = natureFlag;

        float achievement = gameCenterWrapper.GetAchievmentProgress("grp.globalwarming");
        if(achievement < 100)
        {
            // 100 / 5 is 20, so five draws reach 100; the draw that completes the achievement
            // passes true to OnMatchEnd.
            float progress = 100f / 5; // target is 5 draw matches
            progress = Mathf.Ceil(progress);
            gameCenterWrapper.ReportAchievmentProgress("grp.globalwarming", Mathf.Min(achievement + progress, 100));
            if(achievement + progress >= 100)
                OnMatchEnd(true);
            else
                OnMatchEnd(false);
        }
        else
            OnMatchEnd(false);
    }

    public void RedPlayerWins()
    {
        SetRedPlayerScore(GetRedPlayerScore() + 1);
        winnerFlag.renderer.material.mainTexture = redPlayerFlag;
        OnMatchEnd(false);
    }

    private void UpdateSpawnerLogic()
    {
        // With both castles at health 0.6, resources get chance 0.4 and both balloon kinds get
        // 0.6, so damage makes repair items more likely.
        var tempLocalChance = (blueCastle.GetHealth() + redCastle.GetHealth()) / 2;
        ballSpawner.SetLocalChance("Resource", 1 - tempLocalChance);
        ballSpawner.SetLocalChance("Balloon", tempLocalChance);
        ballSpawner.SetLocalChance("LargeBalloon", tempLocalChance);
    }
}
