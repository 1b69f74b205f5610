/*
 * Drives a temporary wingman through three timed phases in one coroutine. It glides from its spawn
 * point to the player's wingman anchor, holds near that anchor in fight mode, then flies back to
 * the AI prefab's position and destroys itself. InGameStateOn gates anchor tracking in the first
 * two phases, and fightStateOn is true only during the hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIPlayer : MonoBehaviour
{
    public float inGameDuring;
    public float outGameDuring;
    public float StillDuring;

    public Transform FirePoint;
    internal bool InGameStateOn = true;
    internal bool fightStateOn;
    internal float tEnter, tStill, tExit;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        GetComponent<PlayerFly>()?.EnterNormal();

        tEnter = 0;
        var p0 = transform.position;
        var p = SingleMono<Player>.Instance;
        while (tEnter < inGameDuring)
        {
            yield return null;
            tEnter += Time.deltaTime;
            if (InGameStateOn)
            {
                transform.position = Vector3.Lerp(p0, p.wingmanPos.position, tEnter / inGameDuring);
            }
        }

        //到位之后再显示
        fightStateOn = true;
        tStill = 0;
        GetComponent<PlayerFly>()?.EnterFight();
        while (tStill < StillDuring)
        {
            yield return null;
            tStill += Time.deltaTime;
            if (InGameStateOn)
            {
                // The factor 0.001f / Time.deltaTime shrinks as frame time grows. At 60 fps
                // (deltaTime ≈ 0.0167) it is about 0.06, so each frame closes roughly 6% of the
                // gap.
                transform.position = Vector3.Lerp(transform.position, p.wingmanPos.position, 0.001f / Time.deltaTime);
            }
        }

        fightStateOn = false;
        tExit = 0;
        //AI离开
        GetComponent<PlayerFly>()?.EnterNormal();
        // The exit starts from wherever the hold left the object, so the return lerp begins
        // without a jump.
        p0 = transform.position;
        var p1 = SingleMono<GamePlayingWindow>.Instance.aiPrefab.transform.position;
        while (tExit < outGameDuring)
        {
            yield return null;
            tExit += Time.deltaTime;
            transform.position = Vector3.Lerp(p0, p1, tExit / outGameDuring);
        }

        Destroy(gameObject);
    }
}
