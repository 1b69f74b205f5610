/*
 * While the player is within skillRange and the virus holds no skill-use lock, draws a line from
 * the virus to the player and puts speedBuffP into the player's speeds under this skill's key;
 * otherwise it clears both. The check runs every frame, and OnDestroy removes the entry when the
 * virus goes away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusSlow : VirusAttrBase
{
    public float skillRange = 2.5f;
    public float speedBuffP = 0.5f;
    public LineRenderer lr_ins;

    /// <summary>
    /// Each instance has its own key, so every slowing virus keeps a separate entry in the player's
    /// speeds.
    /// </summary>
    private object slowKey = new object();

    private void OnDestroy()
    {
        Player.Instance.speeds.Remove(slowKey);
    }
    IEnumerator Start()
    {
        bool state = false;
        Player p = Player.Instance;
        while (true)
        {
            if (state)
            {
                lr_ins.positionCount = 2;
                lr_ins.SetPositions(new Vector3[]
                {
                    transform.position,
                    p.transform.position
                });
                p.speeds[slowKey] = speedBuffP;
            }
            else
            {
                lr_ins.positionCount = 0;
                p.speeds.Remove(slowKey);
            }
            yield return null;
            state = false;
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            if (Vector2.Distance(transform.position, Player.Instance.transform.position) > skillRange)
            {
                continue;
            }
            state = true;
        }
    }
}
