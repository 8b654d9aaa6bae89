/*
 * Tracks a castle's damage as an index into an array of textures and shows the texture for the
 * current index, hiding the mesh once the index runs past the last texture. Balloons and waves add
 * damage, and waves also damage every child wall. A resource repairs the castle first, then the
 * first damaged wall, and otherwise counts toward an achievement. GetHealth averages the castle
 * with all its walls for the scoreboard.
 */
using UnityEngine;

public class Castle : MonoBehaviour
{
    public Renderer                 mesh;
    public Texture2D[]              states;
    /// <summary>
    /// 0 is intact and each step is one more level of damage; a value equal to states.Length means
    /// destroyed.
    /// </summary>
    public int                      currentState;
    private Wall[]                  walls;
    private GameCenterWrapper       gameCenterWrapper;

	void Start()						
    {
        gameCenterWrapper = FindObjectOfType(typeof(GameCenterWrapper)) as GameCenterWrapper;
        GetComponent<AudioSource>().enabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
        // Collected once here; OnWave, OnResource, GetHealth and Reset all iterate this array.
        walls = GetComponentsInChildren<Wall>();
        UpdateStates();
    }

    private void UpdateStates()
    {
        // An index past the last texture hides the mesh rather than indexing out of range.
        if(currentState >= states.Length)
        {
            mesh.enabled = false;
            return;
        }

        mesh.enabled = true;
        mesh.material.mainTexture = states[currentState];
    }

    private void OnDamage()
    {
        // The guard keeps the state from passing states.Length, so damage after destruction
        // neither vibrates nor counts.
        if(currentState < states.Length)
        {
            if(PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
            {
                Handheld.Vibrate();
            }
            currentState++;
        }
        UpdateStates();
    }

    public void OnBalloon()
    {
        OnDamage();
    }

    public void OnWave()
    {
        foreach(Wall wall in walls)
        {
            wall.OnWave();
        }

        OnDamage();
    }

    /// <summary>
    /// Returns true only if something was repaired. When nothing was damaged it still plays the
    /// sound, counts toward the achievement and returns false.
    /// </summary>
    public bool OnResource()
    {
        if(currentState > 0)
        {
            currentState--;
            UpdateStates();
            if(ApplicationSettings.IsSoundsEnabled())
            {
                GetComponent<AudioSource>().Play();
            }
            return true;
        }

        // if castle is not damaged, let's repair walls
        foreach(Wall wall in walls)
        {
            if(wall.OnResource())
            {
                return true;
            }
        }

        if(ApplicationSettings.IsSoundsEnabled())
        {
            GetComponent<AudioSource>().Play();
        }

        OnUndamagedCastleRepair();

        return false;
    }

    //Get how good the defence is (for scoreboard)
    public float GetHealth()
    {
        // With 4 textures and state 1 this gives 0.75; with two walls at 1 and 0.5 the result is
        // (0.75 + 1 + 0.5) / 3 = 0.75.
        float health = 1f - (float)currentState / states.Length; //same as wall
        foreach(Wall wall in walls)
        {
            health += wall.GetHealth();
        }
        return health / (1 + walls.Length);
    }

    public bool IsDestroyed()
    {
        return currentState >= states.Length;
    }

    public void Reset()
    {
        currentState = 0;
        foreach(Wall wall in walls)
        {
            wall.Reset();
        }
        UpdateStates();
    }

    private void OnUndamagedCastleRepair()
    {
        float achievement = gameCenterWrapper.GetAchievmentProgress("grp.bettersafe");
        if(achievement >= 100)
            return;

        // 100 / 30 is about 3.33 and is rounded up to 4, so 25 repairs reach 100, and Min caps the
        // reported value there.
        float progress = 100f / 30; // target is 3 matches with 10 resources repaired every match
        progress = Mathf.Ceil(progress);
        gameCenterWrapper.ReportAchievmentProgress("grp.bettersafe", Mathf.Min(achievement + progress, 100));
    }
}
