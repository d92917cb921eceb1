/*
 * Plays short effect clips through one AudioSource on a static instance and switches the
 * background music on or off. Awake stores that instance and finds the music object, so the static
 * methods work only after it has run. PlaySound reads the saved sound setting from OptionsDialog
 * on every call, and each new sound cuts off the clip already playing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Each value maps to one serialized clip in PlaySound and GetClipLenght.
    /// </summary>
    public enum Sound { DistributeFromDeck, DistributeOnStart, CardUp, CardDown, GameWon, OnClick }

    [SerializeField]
    private AudioClip distributeFromDeckSound;
    [SerializeField]
    private AudioClip distributeCardSound;
    [SerializeField]
    private AudioClip cardUpSound;
    [SerializeField]
    private AudioClip cardDownSound;
    [SerializeField]
    private AudioClip gameWonSound;
    [SerializeField]
    private AudioClip onClickSound;

    private static SoundManager Instance;
    private BackgroundMusic music;

    void Awake()
    {
        Instance = this;
        // Needs a scene object named exactly "BackgroundMusic(Clone)" that carries a
        // BackgroundMusic component.
        music = GameObject.Find("BackgroundMusic(Clone)").GetComponent<BackgroundMusic>();
    }

    public void OnClick()
    {
        PlaySound(Sound.OnClick);
    }

    /// <summary>
    /// Called by OptionsDialog.Close with the newly saved music setting.
    /// </summary>
    public static void ControlMusic(bool turnOn)
    {
        if (turnOn)
            Instance.music.PlayMusic();
        else
            Instance.music.StopMusic();
    }

    public static void PlaySound(Sound sound, bool loop = false)
    {
        AudioClip clip = null;
        switch (sound)
        {
            case Sound.DistributeFromDeck:
                clip = Instance.distributeFromDeckSound;
                break;
            case Sound.DistributeOnStart:
                clip = Instance.distributeCardSound;
                break;
            case Sound.CardUp:
                clip = Instance.cardUpSound;
                break;
            case Sound.CardDown:
                clip = Instance.cardDownSound;
                break;
            case Sound.GameWon:
                clip = Instance.gameWonSound;
                break;
            case Sound.OnClick:
                clip = Instance.onClickSound;
                break;
            default:
                clip = null;
                break;
        }
        // An unassigned clip or a muted setting skips playback and leaves the current sound
        // playing.
        if (clip == null)
            return;
        if (!OptionsDialog.soundOn)
            return;
        AudioSource audio = Instance.GetComponent<AudioSource>();
        // Only one effect plays at a time; loop is set per call, so a looping sound stops looping
        // once the next sound replaces it.
        if(audio.isPlaying)
            audio.Stop();
		audio.loop = loop;
		audio.clip = clip;
		audio.Play();
    }

    public static AudioSource GetAudioSource()
    {
        return Instance.GetComponent<AudioSource>();
    }

    public static void StopAllSounds()
    {
        AudioSource audio = Instance.GetComponent<AudioSource>();
        audio.Stop();
    }

    /// <summary>
    /// Returns the length of the specified sound clip or 0 if the clip is not specified or not found;
    /// </summary>
    public static float GetClipLenght(Sound sound)
    {
        switch (sound)
        {
            case Sound.DistributeFromDeck:
                return Instance.distributeFromDeckSound.length;
            case Sound.DistributeOnStart:
                return Instance.distributeCardSound.length;
            case Sound.CardUp:
                return Instance.cardUpSound.length;
            case Sound.CardDown:
                return Instance.cardDownSound.length;
            case Sound.GameWon:
                return Instance.gameWonSound.length;
            case Sound.OnClick:
                return Instance.onClickSound.length;
        }
        // Reached only for values outside the enum.
        return 0;
    }
}
