/*
 * Extension methods that play an AudioSource only when the saved VoiceOn setting is true, reading
 * it from the GameManager singleton on each call; otherwise they do nothing.
 */
using UnityEngine;

namespace GameD
{
    public static class GameManagerEx
    {
        public static void PlayManaged(this AudioSource self)
        {
            if (SingleMono<GameManager>.Instance.saveData.VoiceOn)
                self.Play();
        }
        public static void PlayOneShotManaged(this AudioSource self, AudioClip clip)
        {
            if (SingleMono<GameManager>.Instance.saveData.VoiceOn)
                self.PlayOneShot(clip);
        }
    }
}
