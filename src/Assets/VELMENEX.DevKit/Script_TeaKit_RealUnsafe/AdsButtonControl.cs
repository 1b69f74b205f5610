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
            var emc = GetComponent<MuteControlActiveState>();
            if (SingleMono<GameManager>.Instance.AdsButtonOn)
            {
                emc.control.Remove(this);
            }
            else
            {
                emc.control.Add(this);
            }
        }
    }
}
