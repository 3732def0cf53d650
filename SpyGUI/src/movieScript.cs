using UnityEngine; 

/// <summary>
/// Plays the material's movie and its sound only while something is inside the trigger.
/// </summary>
public class movieScript : MonoBehaviour
{
    private MovieTexture mt;
    private int _inside;

    void Start()
    {
        // The renderer's main texture must be a MovieTexture, or this cast throws.
        mt = (MovieTexture)GetComponent<Renderer>().material.mainTexture;
        GetComponent<AudioSource>().clip = mt.audioClip;
        GetComponent<AudioSource>().loop = true;
        mt.loop = true;
    }

    void Update()
    {}

    void OnTriggerEnter(Collider other)
    {
        _inside++;
        GetComponent<AudioSource>().Play();
        mt.Play();
    }

    void OnTriggerExit(Collider other)
    {
        // Only the last one out pauses. Pause keeps the position, so a new entry resumes where
        // playback stopped.
        if (--_inside > 0)
            return;
        GetComponent<AudioSource>().Pause();
        mt.Pause();
    }
}
