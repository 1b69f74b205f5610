/*
 * Relays an animation event to the gift window's reward handler.
 */
using UnityEngine;


public class GiftRoot : MonoBehaviour
{
    public void SendGiftOnAniEnd()
    => SingleMono<GameRandomGiftWindow>.Instance.SendGiftOnAniEnd();

}
