using UnityEngine;

/// <summary>
/// Plays one clip at a time on its AudioSource; a new clip stops the one before it.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    // Use this for initialization
    void Start()
    {
        audioSource = audioSource ?? GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayAudio(AudioClip clip)
    {
        audioSource.Stop();
        audioSource.clip = clip;
        audioSource.Play();
    }
}
