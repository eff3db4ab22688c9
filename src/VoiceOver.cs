/*
 * Plays voice-over clips through one AudioSource, mapping message keys to fixed slots in VOclips.
 */
using UnityEngine;

public class VoiceOver : MonoBehaviour 
{
    [SerializeField]
    AudioSource VOSFX;
    [SerializeField]
    AudioClip[] VOclips;

    public void PlayVO(FTUE.MESSAGES_FTUE message)
    {
        // Replays whatever clip is currently assigned, ignoring the message argument.
        VOSFX.Play();
    }

    public void PlayVO(string message)
    {
        // A request that arrives while a clip is still playing is dropped, not queued.
        if (!VOSFX.isPlaying)
        {
            VOSFX.clip = GetAudioClip(message);
            VOSFX.Play();
        }
    }

    AudioClip GetAudioClip(string message)
    {
        // The keys map to VOclips slots 0 to 11 in this order, so the inspector array must hold at
        // least twelve clips in the same order. An unknown key yields a null clip.
        if (message == "WELCOME_MESSAGE")
        {
            return VOclips[0];
        }
        else if (message == "TRACKPAGE_ALIGN_PAGE")
        {
            return VOclips[1];
        }
        else if (message == "TRACKPAGE_HOLD")
        {
            return VOclips[2];
        }
        else if (message == "TRACKPAGE_WOW")
        {
            return VOclips[3];
        }
        else if (message == "TRACKPAGE_PRACTICE")
        {
            return VOclips[4];
        }
        else if (message == "TAP_MODEL")
        {
            return VOclips[5];
        }
        else if (message == "MOVE_MODEL")
        {
            return VOclips[6];
        }
        else if (message == "ROTATE_MODEL")
        {
            return VOclips[7];
        }
        else if (message == "SCALE_MODEL")
        {
            return VOclips[8];
        }
        else if (message == "YOU_ROCK")
        {
            return VOclips[9];
        }
        else if (message == "AWESOME")
        {
            return VOclips[10];
        }
        else if (message == "END")
        {
            return VOclips[11];
        }else{
            return null;
        }
    }
}
