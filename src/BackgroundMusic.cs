/*
 * Keeps one music source alive across scene loads and starts it only when the music option is on.
 * When stopped, it fades out over one second, or four with SlowFade.
 */
using UnityEngine;
using System.Collections;

public class BackgroundMusic : MonoBehaviour {

    AudioSource music;
	
	void Start () {
        DontDestroyOnLoad(gameObject);
        music = GetComponent<AudioSource>();
        if (OptionsDialog.musicOn)
        {
            PlayMusic();
        }
	}

    public void PlayMusic()
    {
        // Cancels a running fade so it cannot keep lowering the volume after playback resumes.
        StopAllCoroutines();
        music.volume = 1.0f;
        if (!music.isPlaying)
        {
            music.Play();
        }
    }

    public void StopMusic()
    {
        StartCoroutine(FadeMusic(1));
    }

    IEnumerator FadeMusic(int time)
    {
        float iterations = 20.0f;
        // Volume drops by 1/20 per step. With time 1 each step waits 0.05 s, and with time 4 it
        // waits 0.2 s, so the volume reaches zero after about the given number of seconds.
        float wait = (time) / iterations;
        for (int i = 0; i < iterations; i++)
        {
            music.volume -= 1 / iterations;
            yield return new WaitForSeconds(wait);
        }
        music.Stop();
    }

    public void SlowFade()
    {
        StartCoroutine(FadeMusic(4));
    }
}
