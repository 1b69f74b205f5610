/*
 * Exposes Play and Stop of the attached ParticleSystem as inspector context-menu commands.
 */
using UnityEngine;

public class ParticlePlayStop : MonoBehaviour
{
    [ContextMenu("Stop")]
    public void Stop()
    {
        GetComponent<ParticleSystem>().Stop();
    }
    [ContextMenu("Play")]
    public void Play()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
