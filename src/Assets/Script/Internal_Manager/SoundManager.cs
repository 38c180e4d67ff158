// The game's sound manager (Sound Manager Pro's API): music connections, SFX on pooled AudioSources, caps, mute (saved in scenario.save) and pause.
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

/// <summary>
/// The callback a PlaySFX caller passes, run once by Update after that source stops playing.
/// </summary>
public delegate void SongCallBack();

/// <summary>
/// Music plays through one looping source, m_music. Each SFX plays on a child AudioSource in m_sfx:
/// either a pooled one, or a fixed one for each capped id. The sets m_delayed, m_paused and m_onEnd
/// track each source's state, and GetSource reuses only a source that is in none of them and not
/// capped.
/// </summary>
public class SoundManager : MonoBehaviour
{
	#region implement singleton

	private static SoundManager _instance;
	/// <summary>
	/// Every static method goes through this, so they all need a live instance.
	/// </summary>
	public static SoundManager Instance { get { return _instance; } }

	// On the common managers' object, which CommonManager keeps across scene loads; a second one (the first scene loaded again) goes.
	private void Awake()
	{
		// The first instance stays; any later one destroys its whole GameObject and returns before
		// adding a music source.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		// The music source sits on the manager itself, apart from the child SFX sources, so muting
		// or stopping SFX never touches the music.
		m_music = gameObject.AddComponent<AudioSource>();
		m_music.loop = true;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			// Only the live instance clears the static, so destroying a duplicate leaves it in
			// place.
			_instance = null;
		}
	}
	#endregion

	private const string CLIP_PATH = "Sounds/";
	private const string MENU_CONNECTION = "mus_menu";
	private const float FADE_TIME = 1f;

	private AudioSource m_music;
	/// <summary>
	/// The name of the current connection, null after StopMusic; PlayMusicLater compares against it
	/// to drop stale delayed starts.
	/// </summary>
	private string m_connection;
	private bool m_mutedMusic;
	private bool m_mutedSFX;

	// every SFX source (pooled and capped); capped ones are kept by their cappedID
	private readonly List<AudioSource> m_sfx = new List<AudioSource>();
	private readonly Dictionary<string, AudioSource> m_capped = new Dictionary<string, AudioSource>();
	private readonly Dictionary<AudioSource, SongCallBack> m_onEnd = new Dictionary<AudioSource, SongCallBack>();
	/// <summary>
	/// Sources waiting in PlayLater; removing one from this set cancels its pending start.
	/// </summary>
	private readonly HashSet<AudioSource> m_delayed = new HashSet<AudioSource>();
	/// <summary>
	/// Sources that Pause stopped, for UnPause to start again.
	/// </summary>
	private readonly HashSet<AudioSource> m_paused = new HashSet<AudioSource>();
	/// <summary>
	/// Sources last played through PlaySFXForBigNewsUp, which Pause leaves running; Play updates
	/// this set each time a source is used.
	/// </summary>
	private readonly HashSet<AudioSource> m_unpausable = new HashSet<AudioSource>();

	public bool isFirstEnter { get; set; } = true;
	public bool isSFXPaused { get; set; }

	public bool mutedMusic
	{
		get { return m_mutedMusic; }
		// Muting rather than stopping keeps the music's position, so it is heard again from where
		// it is when unmuted.
		set { m_mutedMusic = value; m_music.mute = value; }
	}

	public bool mutedSFX
	{
		get { return m_mutedSFX; }
		set
		{
			// Also kept in the field so that NewSource mutes sources created later.
			m_mutedSFX = value;
			foreach (AudioSource s in m_sfx)
			{
				s.mute = value;
			}
		}
	}

	private void Update()
	{
		// runOnEndFunction once a clip has ended (not while it waits, nor while paused)
		foreach (KeyValuePair<AudioSource, SongCallBack> pair in new List<KeyValuePair<AudioSource, SongCallBack>>(m_onEnd))
		{
			// A paused source is not playing either, so paused sources are excluded; otherwise
			// their callbacks would fire on pause.
			if (!pair.Key.isPlaying && !m_paused.Contains(pair.Key))
			{
				// The entry is removed before the call, so each callback runs only once, even if
				// it plays a new sound on the same source; looping over a copy lets callbacks
				// change m_onEnd.
				m_onEnd.Remove(pair.Key);
				pair.Value();
			}
		}
	}

	#region music

	public static void PlayConnection(string levelName, bool continuePrevious = false, float delay = 0)
	{
		Instance._PlayConnection(levelName, continuePrevious, delay);
	}

	// A connection is the music of a level or moment, its clip named after it, looping; continuePrevious keeps it running if it is current.
	private void _PlayConnection(string levelName, bool continuePrevious, float delay)
	{
		// For example, calling twice with "mus_menu" and continuePrevious true leaves the music
		// running, while false restarts it from the beginning.
		if (continuePrevious && levelName == m_connection)
		{
			return;
		}
		m_connection = levelName;
		m_music.Stop();
		m_music.clip = Resources.Load<AudioClip>(CLIP_PATH + levelName);
		if (delay > 0f)
		{
			// WaitForSecondsRealtime ignores Time.timeScale, so the delay still runs while the
			// game is paused.
			StartCoroutine(PlayMusicLater(levelName, delay));
		}
		else
		{
			PlayMusic();
		}
	}

	private IEnumerator PlayMusicLater(string levelName, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		// If a newer PlayConnection or StopMusic changed m_connection during the wait, this late
		// start is dropped.
		if (levelName == m_connection)
		{
			PlayMusic();
		}
	}

	private void PlayMusic()
	{
		m_music.Play();
		Debug.Log("[Sound] music " + m_connection + (m_mutedMusic ? " (muted)" : ""));
	}

	// The title has the menu music; the game scenes choose theirs once initialized (UIManager.GetSoundConnection).
	public void HandleLevel(int level)
	{
		// Passing true keeps the menu music running when the title is entered again.
		if (level == (int)ESceneType.TITLE_SCREEN)
		{
			_PlayConnection(MENU_CONNECTION, true, 0f);
		}
		else
		{
			StopMusic();
		}
	}

	public static void StopMusic()
	{
		Instance.m_music.Stop();
		Instance.m_connection = null;
		Debug.Log("[Sound] music stopped");
	}

	public static void MuteMusic()
	{
		Instance.mutedMusic = !Instance.mutedMusic;
		Debug.Log("[Sound] music " + (Instance.mutedMusic ? "muted" : "unmuted"));
	}

	#endregion

	#region sfx

	public static AudioSource PlaySFX(string clipName, bool looping = false, float delay = 0, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 sfxPos = default(Vector3), SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0, float duckPitch = 1)
	{
		// A volume or pitch of float.MaxValue means 1 (see Play); a positive delay starts the
		// sound after that many real seconds.
		return Instance.Play(Instance.GetSource(), clipName, looping, delay, volume, pitch, sfxPos, runOnEndFunction, false);
	}

	// The big news pops up as the game pauses: its sound goes on through Pause.
	public static AudioSource PlaySFXForBigNewsUp(string clipName, bool looping = false, float delay = 0, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 sfxPos = default(Vector3), SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0, float duckPitch = 1)
	{
		return Instance.Play(Instance.GetSource(), clipName, looping, delay, volume, pitch, sfxPos, runOnEndFunction, true);
	}

	// One sound at a time per cappedID: none (null) while the last one still plays.
	public static AudioSource PlaySFXOnCap(string clipName, string cappedID, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3))
	{
		AudioSource s;
		if (!Instance.m_capped.TryGetValue(cappedID, out s))
		{
			// Each cappedID gets its own source, named Cap_<id>, created once and then reused. It
			// sits in m_sfx, so muting, Pause and StopSFX reach it, but GetSource never hands it
			// out.
			s = Instance.m_capped[cappedID] = Instance.NewSource("Cap_" + cappedID);
		}
		else if (s.isPlaying || Instance.m_delayed.Contains(s) || Instance.m_paused.Contains(s))
		{
			return null;
		}
		return Instance.Play(s, clipName, false, 0f, volume, pitch, location, null, false);
	}

	// Coins and carbon bubbles come in bursts: one of a kind at a time.
	public static void PlayCoinFireSFX(ESFXType type)
	{
		if (type != ESFXType.NONE)
		{
			// The enum name in lower case serves as both the clip name and the cap id, e.g. a
			// member named COIN gives "coin".
			string clipName = type.ToString().ToLowerInvariant();
			PlaySFXOnCap(clipName, clipName);
		}
	}

	public static void StopSFX()
	{
		foreach (AudioSource s in Instance.m_sfx)
		{
			s.Stop();
		}
		// Clearing m_delayed cancels delayed starts, because PlayLater checks its removal;
		// clearing m_onEnd drops pending callbacks without running them.
		Instance.m_delayed.Clear();
		Instance.m_paused.Clear();
		Instance.m_onEnd.Clear();
		Debug.Log("[Sound] sfx stopped");
	}

	public static void FadeSFX()
	{
		// Only sources playing now fade; when the fade ends they stop, and Play sets the volume
		// again the next time a source is used.
		Instance.StartCoroutine(Instance.FadeOut(Instance.m_sfx.FindAll(s => s.isPlaying)));
		Debug.Log("[Sound] sfx fading");
	}

	private IEnumerator FadeOut(List<AudioSource> sources)
	{
		// Unscaled time lets the fade run during pause; halfway through, t is 0.5 and each volume
		// is capped at 0.5, never raised.
		for (float t = FADE_TIME; t > 0f; t -= Time.unscaledDeltaTime)
		{
			foreach (AudioSource s in sources)
			{
				s.volume = Mathf.Min(s.volume, t / FADE_TIME);
			}
			yield return null;
		}
		foreach (AudioSource s in sources)
		{
			s.Stop();
		}
	}

	public static void MuteSFX()
	{
		Instance.mutedSFX = !Instance.mutedSFX;
		Debug.Log("[Sound] sfx " + (Instance.mutedSFX ? "muted" : "unmuted"));
	}

	// The game pauses: the SFX playing stop until UnPause starts them again (the big news' excepted); new ones still play (clicks).
	public static void Pause()
	{
		if (Instance.isSFXPaused)
		{
			return;
		}
		Instance.isSFXPaused = true;
		foreach (AudioSource s in Instance.m_sfx)
		{
			if (s.isPlaying && !Instance.m_unpausable.Contains(s))
			{
				// Stop rather than pause, so UnPause's Play restarts each clip from its beginning;
				// the callbacks stay in m_onEnd until then.
				s.Stop();
				Instance.m_paused.Add(s);
			}
		}
		Debug.Log("[Sound] sfx paused");
	}

	public static void UnPause()
	{
		if (!Instance.isSFXPaused)
		{
			return;
		}
		Instance.isSFXPaused = false;
		foreach (AudioSource s in Instance.m_paused)
		{
			s.Play();
		}
		Instance.m_paused.Clear();
		Debug.Log("[Sound] sfx resumed");
	}

	private AudioSource NewSource(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(transform);
		AudioSource s = go.AddComponent<AudioSource>();
		s.mute = m_mutedSFX;
		m_sfx.Add(s);
		return s;
	}

	// An idle pooled source, else a new one.
	private AudioSource GetSource()
	{
		// A source counts as idle only if it is not playing, not capped, not waiting, not paused
		// and has no pending callback; the pool never shrinks.
		AudioSource s = m_sfx.Find(x => !x.isPlaying && !m_capped.ContainsValue(x) && !m_delayed.Contains(x) && !m_paused.Contains(x) && !m_onEnd.ContainsKey(x));
		return s != null ? s : NewSource("SFX_" + m_sfx.Count);
	}

	private AudioSource Play(AudioSource s, string clipName, bool looping, float delay, float volume, float pitch, Vector3 position, SongCallBack runOnEndFunction, bool unpausable)
	{
		// The clip is loaded from Resources at Sounds/<clipName> on every play.
		s.clip = Resources.Load<AudioClip>(CLIP_PATH + clipName);
		s.loop = looping;
		s.volume = volume == float.MaxValue ? 1f : volume;
		s.pitch = pitch == float.MaxValue ? 1f : pitch;
		s.transform.position = position;
		// This is set on every use, so a pooled source later reused through plain PlaySFX loses
		// the big-news exemption.
		if (unpausable)
		{
			m_unpausable.Add(s);
		}
		else
		{
			m_unpausable.Remove(s);
		}
		if (delay > 0f)
		{
			// Marked as waiting so that GetSource, the caps and StopSFX treat it as busy before it
			// plays.
			m_delayed.Add(s);
			StartCoroutine(PlayLater(s, clipName, delay, runOnEndFunction));
		}
		else
		{
			Begin(s, clipName, runOnEndFunction);
		}
		return s;
	}

	private IEnumerator PlayLater(AudioSource s, string clipName, float delay, SongCallBack runOnEndFunction)
	{
		yield return new WaitForSecondsRealtime(delay);
		// Remove returns false if StopSFX cleared the set in the meantime, so the start is
		// skipped.
		if (m_delayed.Remove(s))
		{
			Begin(s, clipName, runOnEndFunction);
		}
	}

	private void Begin(AudioSource s, string clipName, SongCallBack runOnEndFunction)
	{
		s.Play();
		if (runOnEndFunction != null)
		{
			// Replaces any earlier callback stored for this source.
			m_onEnd[s] = runOnEndFunction;
		}
		Debug.Log("[Sound] sfx " + clipName + (m_mutedSFX ? " (muted)" : ""));
	}

	#endregion

	#region net

	/// <summary>
	/// Each entry's number is its save key, so the order must stay as it is.
	/// </summary>
	enum SaveLoadItem
	{
		MUTEDMUSIC,
		MUTEDSFX,
	}

	private string T(SaveLoadItem item)
	{
		return ((int)item).ToString();
	}

	public Dictionary<string, object> Serialize(SerializationContext context)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data[T(SaveLoadItem.MUTEDMUSIC)] = mutedMusic;
		data[T(SaveLoadItem.MUTEDSFX)] = mutedSFX;
		return data;
	}

	public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
	{
		// Setting the values through the properties applies the loaded mute to the music source
		// and to every SFX source at once.
		mutedMusic = Convert.ToBoolean(data[T(SaveLoadItem.MUTEDMUSIC)]);
		mutedSFX = Convert.ToBoolean(data[T(SaveLoadItem.MUTEDSFX)]);
	}

	#endregion
}
