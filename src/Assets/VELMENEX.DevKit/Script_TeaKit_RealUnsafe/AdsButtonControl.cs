/*
 * Adds this component to, or removes it from, the control collection of the required
 * MuteControlActiveState sibling, following GameManager's AdsButtonOn flag. Deal runs once in
 * Start and is also handed to TJCfg.WaitForData as a callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameD
{
    [RequireComponent(typeof(MuteControlActiveState))]
    public class AdsButtonControl : MonoBehaviour
    {
        void Start()
        {
            Deal();
            TJCfg.WaitForData(Deal);
        }

        [ContextMenu("TestDeal")]
        void Deal()
        {
            var muteControl = GetComponent<MuteControlActiveState>();
            if (SingleMono<GameManager>.Instance.AdsButtonOn)
            {
                muteControl.control.Remove(this);
            }
            else
            {
                muteControl.control.Add(this);
            }
        }
    }
}
