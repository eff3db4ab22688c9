/*
 * Plays UI sound effects, background music and voice-over through assigned audio sources. Music
 * changes go through ChangeClip, which fades the old clip out, swaps in and plays the new one,
 * then fades it in. soundEnabled, isPlaying and currentClip decide whether a change happens at
 * all.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    [SerializeField] AudioSource music;
    [SerializeField] AudioSource button;
    [SerializeField] AudioSource characterSFX;
    [SerializeField] AudioSource appearSFX;

    [SerializeField] AudioClip defaultMusic;

    [SerializeField] VoiceOver voiceOver;
    AudioClip currentClip;

    bool soundEnabled = true;
    bool isPlaying = true;

    public void PlayButton()
    {
        button.Play();
    }

    public void PlayAppearSFX()
    {
        appearSFX.PlayDelayed(0.4f);
    }

    /// <summary>
    /// delay is the fade duration, over which the volume goes to 1 or 0. While sound is off,
    /// ChangeClip skips later music changes.
    /// </summary>
    public void ToggleMusic(bool enabled, float delay = 0f)
    {
        music.DOFade(enabled ? 1f : 0f, delay);
        soundEnabled = enabled;
    }

    public void PlayDefaultMusic()
    {
        if (currentClip != defaultMusic)
        {
            // The music stops at once, then ChangeClip fades the source out for 0.4 seconds and
            // fades the default clip in to 0.6 over another 0.4.
            StopMusic(0f);
            StartCoroutine(ChangeClip(music, defaultMusic, .6f, .4f));
        }
    }

    public void StopMusic(float delay = 0f)
    {
        StartCoroutine(StopDelayed(delay));
        // isPlaying clears at once even though the source stops only after the fade, so a
        // ChangeClip right after this still runs.
        isPlaying = false;
    }

    public void PlayIPMusic(AudioClip clip)
    {
        if (clip != null) StartCoroutine(ChangeClip(music, clip, .6f, .4f));
    }

    public void PlayCurrentIPMusic()
    {
        PlayIPMusic(Director.Instance.ColorBooksDatabase.CurrentColorBook.IPMusic);
    }

    private IEnumerator ChangeClip(AudioSource source, AudioClip clip, float volume, float delay)
    {
        // A change runs only with sound on and with either a different clip or nothing playing;
        // for example, asking again for the clip already playing does nothing.
        if (soundEnabled && (clip != currentClip || !isPlaying))
        {
            source.DOFade(0f, delay);
        
            yield return new WaitForSeconds(delay);
            
            source.Stop();
            source.clip = clip;
        
            source.Play();
            source.DOFade(volume, delay);
            
            isPlaying = true;
            currentClip = clip;
            yield return null;
        }
    }

    private IEnumerator StopDelayed(float delay)
    {
        music.DOFade(0f, delay);
        yield return new WaitForSeconds(delay);
        music.Stop();
    }

    public void PlayVoiceOver(FTUE.MESSAGES_FTUE message)
    {
        // If no VoiceOver is assigned, one is looked up and kept for later calls.
        if(voiceOver == null)
            voiceOver = FindObjectOfType<VoiceOver>();
            
        if(voiceOver != null)
            voiceOver.PlayVO(message);
        else
            Debug.Log(" Can't find Voice Over GO");
    }

    public void PlayVoiceOver(string message)
    {
        if(voiceOver == null)
            voiceOver = FindObjectOfType<VoiceOver>();
            
        if(voiceOver != null)
            voiceOver.PlayVO(message);
        else
            Debug.Log(" Can't find Voice Over GO");
    }
}
