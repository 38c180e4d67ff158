/*
 * Plays ambient sound effects tied to the abilities the player has bought. AddSkill maps an
 * ability ID through static ability-group data to a sound category and records it in ambList.
 * Update counts down a 30-second timer that calls PlayAmb. PlayAmb first plays the category of the
 * most recently added ability once, then picks random recorded categories on later ticks.
 * Serialize and Deserialize carry ambList through save data.
 */
using Assets.Script.Manager.General;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class InternalSoundManager : MonoBehaviour
{
	#region implement singleton

	private static InternalSoundManager _instance;
	public static InternalSoundManager Instance { get { return _instance; } }

	/// <summary>
	/// If an instance already exists, only this component is destroyed, not its GameObject, and the
	/// first instance stays as Instance.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			Object.Destroy(this);
			return;
		}
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}
	#endregion

	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Seconds left until the next ambient sound; starting at 30 means the first one plays after 30
	/// seconds of eligible play.
	/// </summary>
	float timer = 30.0f;
	/// <summary>
	/// Set by AddSkill so that the next PlayAmb plays newSkill instead of a random entry.
	/// </summary>
	bool justBuy;
	string newSkill;

	List<string> ambList = new List<string>();
	
	// Update is called once per frame
	void Update ()
	{
		
		// The timer only runs while SFX are audible and the scene is neither loading nor the start
		// scene; otherwise it keeps its value, so the remaining time resumes later.
		if (!SoundManager.Instance.mutedSFX && !SoundManager.Instance.isSFXPaused && SceneManager.Instance != null &&
			SceneManager.Instance.GetCurrentSceneType != ESceneType.LOADING && SceneManager.Instance.GetCurrentSceneType != ESceneType.START)
		{
			timer -= Time.deltaTime;
			if (timer <= 0)
			{
				timer = 30.0f;
				PlayAmb();
			}		
		}
        
	}

    #region logic

    /// <summary>
    /// Takes the first sound-enabled ability group whose ContainAbility contains the ID as text and
    /// maps that group's Id to a category name. The literal string "null" marks abilities with no
    /// sound, including groups 9 and 10 and any unknown Id.
    /// </summary>
    private static string GetSkillType(int id)
    {
        var allAbilityGroup = Singleton<StaticDataManager>.Instance.Filter<Assets.Script.Plugin.Models.AbilityGroupStatic>(obj => obj.ContainAbility.Contains(id.ToString()) && obj.IsSound == 1);
        if (allAbilityGroup.Count == 0)//is危险行为
        {
            return "null";
        }
        //The id of ability groups hasn't changed until now.
        //If it does, the switch case must be added or modified.
        switch (allAbilityGroup[0].Id)
        {
            #region ambienceSound

            case 1:
                return "Industry";
            case 2:
                return "Fell";
            case 3:
                return "Export";
            case 4:
                return "Construction";
                #endregion
                #region sfxSound

            case 5:
                return "Car";
            case 6:
                return "Airplane";
            case 7:
                return "Agriculture";
            case 8:
                return "Ox";
            case 9:
            case 10:
                return "null";
                #endregion
            default:
                Debug.LogWarning("The given id is not identified.");
                return "null";
        }
    }

    private static string GetSfx(string skillType)
    {
        // Random.Range with ints excludes the upper bound, so r is 2 to 5. Then r - 1 picks
        // variants 1 to 4, and r / 2 picks 1 or 2 (2 and 3 give 1, 4 and 5 give 2).
        int r = UnityEngine.Random.Range(2, 6);
        switch (skillType)
        {
            case "Car":
                return "amb_car" + (r - 1).ToString();
            case "Agriculture":
                return "amb_agriculture";
            case "Construction":
                return "amb_construction" + (r / 2).ToString();
            case "Export":
                return "amb_export" + (r / 2).ToString();
            case "Fell":
                return "amb_fell";
            case "Industry":
                return "amb_factory" + (r - 1).ToString();
            case "Ox":
                return "amb_ox";
            case "Airplane":
                return "amb_airplane";
            default:
                return "null";
        }
    }
    public void AddSkill(int abilityID)
    {
        justBuy = true;
        newSkill = GetSkillType(abilityID);
        // Categories are kept unique, so each one is equally likely in random picks however many
        // abilities share it.
        if (ambList != null && !ambList.Contains(newSkill)) ambList.Add(newSkill);
    }

    public void PlayAmb()
    {
        if (ambList == null || ambList.Count == 0) return;
        // A fresh purchase takes the next tick and clears the flag; random playback resumes on the
        // tick after that.
        if (justBuy)
        {
            SoundManager.PlaySFX(GetSfx(newSkill), false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            justBuy = false;
            return;
        }
		
        SoundManager.PlaySFX(GetSfx(ambList[UnityEngine.Random.Range(0, ambList.Count)]), false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
    }

    public void CleanAmb()
    {
        ambList = null;
    }

    #endregion

    #region net

    enum SaveLoadItem
    {
        AMBLIST
    }

    /// <summary>
    /// Save entries are keyed by the enum's numeric value as text, so AMBLIST is stored under "0".
    /// </summary>
    private string T(SaveLoadItem item)
    {
        return ((int)item).ToString();
    }

    public Dictionary<string, object> Serialize(SerializationContext context)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[T(SaveLoadItem.AMBLIST)] = ambList;
        return data;
    }

    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
    {
        // Loaded names are appended to the current list instead of replacing it, and entries that
        // are not strings become null.
        var newAmbList = data[T(SaveLoadItem.AMBLIST)] as List<object>;
        for (int i = 0; newAmbList != null && i < newAmbList.Count; i++)
        {
            ambList.Add(newAmbList[i] as string);
        }
    }
    #endregion
}
