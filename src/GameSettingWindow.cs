/*
 * Binds the shake and voice toggles to save data both ways: toggles write ShakeOn and VoiceOn, and
 * the save's change events set the toggles back.
 */
using GameD;
using UnityEngine;
using UnityEngine.UI;

public class GameSettingWindow : GameWindowBase<GameSettingWindow>
{
    public Toggle shock;
    public Toggle voice;

    protected override bool MainGroupManaged => false;

    protected override bool Awake()
    {
        // All binding is skipped when the base Awake returns false.
        if (!base.Awake()) return false;
        var sd = SingleMono<GameManager>.Instance.saveData;
        shock.isOn = sd.ShakeOn;
        voice.isOn = sd.VoiceOn;
        sd.ShockChange += Sd_ShockChange;
        sd.VoiceChange += Sd_VoiceChange;
        shock.onValueChanged.AddListener((b) =>
        {
            sd.ShakeOn = b;
        });
        voice.onValueChanged.AddListener((b) =>
        {
            sd.VoiceOn = b;
        });
        return true;
    }

    private void Sd_ShockChange()
    {
        var sd = SingleMono<GameManager>.Instance.saveData;
        shock.isOn = sd.ShakeOn;
    }

    private void Sd_VoiceChange()
    {
        var sd = SingleMono<GameManager>.Instance.saveData;
        voice.isOn = sd.VoiceOn;
    }

    /// <summary>
    /// yhxy and yszc open the platform API's UserAgreement and PrivacyPolicy.
    /// </summary>
    public void yhxy() => VELMENEX.APP.Api.UserAgreement();
    public void yszc() => VELMENEX.APP.Api.PrivacyPolicy();
}
