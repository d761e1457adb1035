/*
 * Keeps one persistent music manager with two static audio sources: one for background music and
 * one for effects. The Instance getter creates both sources on first access. The mute state lives
 * in the "SoundMute" preference, where 0 means sound is on, and every play call applies it again
 * through the mute flag and the global listener volume.
 */
using UnityEngine;

public class CMusicManager : MonoBehaviour {
    private static AudioSource      m_asBgm;
    private static AudioClip        m_acBgm;
	private static AudioSource      m_asEffect;
	private static AudioClip        m_acEffect;

    //Singleton Object
    public static CMusicManager g_Instance;		//싱글턴 객체
    /// <summary>
    /// Looks up an existing manager in the scene first and creates one only if none is found.
    /// </summary>
    public static CMusicManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = FindObjectOfType(typeof(CMusicManager)) as CMusicManager;

                if (g_Instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.name = "Music Manager";
                    g_Instance = obj.AddComponent<CMusicManager> ();
                }
                // A CMusicManager already placed in a scene gets its audio sources here too.
                if (m_asBgm == null)
                {
                    m_asBgm = g_Instance.gameObject.AddComponent<AudioSource>();
					m_asEffect = g_Instance.gameObject.AddComponent<AudioSource>();
                }
            }
            return g_Instance;
        }
    }

	static string m_strBgm = string.Empty;
	public virtual void Awake()
    {
        // Keeps the manager and its audio sources alive across scene loads.
        DontDestroyOnLoad(this);
    }

	public bool IsSoundOn
	{
		get{
			// A missing key reads as 0, so sound starts on.
			if ( PlayerPrefs.GetInt ("SoundMute") == 0 ) {
				return true;
			} else {
				return false;
			}
		}
	}

    public void SetSoundOnOff( bool bOn )
	{
		if (bOn) {
			m_asBgm.mute = false;
			AudioListener.volume = 1.0f;
		} else {
			m_asBgm.mute = true;
			// Muting also sets the global listener volume to 0, which silences the effect source
			// as well as the music.
			AudioListener.volume = 0.0f;
		}
		PlayerPrefs.SetInt ("SoundMute", bOn ? 0 : 1);
	}

	public void PlayerEffect( string strMusicFilename )
	{
		m_acEffect = Resources.Load(strMusicFilename) as AudioClip;

		m_asEffect.clip = m_acEffect;
		m_asEffect.loop = false;
		m_asEffect.playOnAwake = false;
		m_asEffect.Play();

		//사운드 On
		if ( IsSoundOn ) {
			m_asEffect.mute = false;
			// Playing a sound while sound is on sets the listener volume to 0.5, not the 1.0 used
			// by SetSoundOnOff.
			AudioListener.volume = 0.5f;
		}
		else {
			m_asEffect.mute = true;
			AudioListener.volume = 0.0f;
		}
	}

	public void StopBGM()
    {
		m_asBgm.Stop ();
    }

	public void PlayerBGM( string strMusicFilename, bool bLoop )
	{
		//같은 음악을 트는 아이
		if (strMusicFilename == m_strBgm && m_asBgm.isPlaying) {
			return;
		}

		Debug.Log ("PlayBGM " + strMusicFilename);

		//새로운 배경 음악을 플레이한다.
		m_acBgm = Resources.Load(strMusicFilename) as AudioClip;
		m_asBgm.clip = m_acBgm;
		m_strBgm = strMusicFilename;

		if (m_asBgm.isPlaying) {
			m_asBgm.Stop ();
		}

		m_asBgm.loop = bLoop;
		m_asBgm.playOnAwake = false;
		m_asBgm.Play();

		//사운드 On
		if ( IsSoundOn ) {
			m_asBgm.mute = false;
			AudioListener.volume = 0.5f;
		}
		else {
			m_asBgm.mute = true;
			AudioListener.volume = 0.0f;
		}
	}
}
