using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusSlow : VirusAttrBase
{
    public float skillRange = 2.5f;
    public float speedBuffP = 0.5f;
    public LineRenderer lr_ins;

    private object c = new object();

    private void OnDestroy()
    {
        Player.Instance.speeds.Remove(c);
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
                p.speeds[c] = speedBuffP;
            }
            else
            {
                lr_ins.positionCount = 0;
                p.speeds.Remove(c);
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
