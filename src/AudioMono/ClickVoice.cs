/*
 * At Start, hooks every active child Button's click and every active child Toggle's value change
 * to play the same clip through GameManager at the configured click volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickVoice : MonoBehaviour
{
    public AudioClip clip;
    void Start()
    {
        foreach (var item in transform.GetComponentsInChildren<Button>())
        {
            item.onClick.AddListener(() => {
                SingleMono<GameManager>.Instance.PlayAudioClipOneShot(clip, SingletonConfigInResource<GameConfig>.Instance.Voice_click);
            });
        }
        foreach (var item in transform.GetComponentsInChildren<Toggle>())
        {
            // The bool argument is ignored, so the sound plays on both checking and unchecking;
            // controls added later or inactive at Start are not hooked.
            item.onValueChanged.AddListener((b) => {
                SingleMono<GameManager>.Instance.PlayAudioClipOneShot(clip, SingletonConfigInResource<GameConfig>.Instance.Voice_click);
            });
        }
    }
}
