/*
 * Ties ad display to this object's enable lifecycle. Enabling starts a repeating banner refresh
 * and can show an interstitial. Disabling removes the banner, stops the refresh and closes the
 * hutui ad. The banner coroutine loops until StopAllCoroutines in OnDisable ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsNormalUI : MonoBehaviour
{
    public bool banner;
    [ConditionHideBool("banner",false)]
    public float bannerFreshDelta = 20f;
    public bool insertOnEnable;

    public bool hutui;
    [ConditionHideBool("hutui", false)]
    public float hutuiFreshDelta = 20f;
    public void OnEnable()
    {
        if (banner)
        {
            StartCoroutine(BannerProcess());
        }
        if (insertOnEnable)
        {
            TJAds.ShowNormal();
        }
    }
    private void OnDisable()
    {
        if (banner)
        {
            TJAds.RemoveBanner();
            StopAllCoroutines();
        }

        if (hutui)
        {
            GameD.Ads.Instance.Close();
        }
    }

    IEnumerator BannerProcess()
    {
        while (true)
        {
            TJAds.ShowBanner(new TJAds.Param()
            {
                place = TJAds.Place.HOMEPAGE_BANNER
            });
            // The wait uses real time, so the refresh interval keeps running even when timeScale
            // is lowered, for example through TimeEx.
            yield return new WaitForSecondsRealtime(bannerFreshDelta);
        }
    }

    public void ShowNormal() 
    {
        TJAds.ShowNormal();
    }
}
