/*
 * A singleton component whose Update quits through TJApp.Quit when Escape, the key Unity reports
 * for the Android back button, goes down. It also keeps an isOn counter that Close lowers and a
 * coroutine that polls ShowTry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameD
{
    public class Ads : SingleMono<Ads>
    {
        private void Start()
        {
        }

        public Image icon;
        public int isOn;
        public void Show()
        {
        }

        bool hutuiTryOrder;

        public override SingleMode singleMode => SingleMode.Delete_New;

        IEnumerator ShowTrys()
        {
            bool r = false;
            // Polls every half second of real time, so it keeps going while Time.timeScale is 0.
            // It stops once ShowTry returns true or hutuiTryOrder turns false.
            while (!r && hutuiTryOrder)
            {
                r = ShowTry();
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
        public bool ShowTry()
        {
            return false;
        }

        public void Close()
        {
            // There is no lower bound: repeated calls take isOn below zero.
            isOn--;
        }
        public void Click()
        {
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                TJApp.Quit();
            }
        }
    }
}
