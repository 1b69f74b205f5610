/*
 * Periodic sprint: every skillCd seconds, if the virus holds no damage, move or skill-use lock, it
 * adds speedP to its speedsBuff for skillDuring seconds while playing a particle effect. If any
 * lock is held, the burst is skipped and waits another full skillCd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusSport : VirusAttrBase
{
    public float skillCd;
    public float skillDuring;
    public float speedP;
    public ParticleSystem ps;

    IEnumerator Start()
    {
        object run = new object();
        while (true)
        {
            yield return new WaitForSeconds(skillCd);
            if (virusCommon.LockState_Damage.Count > 0)
            {
                continue;
            }
            if (virusCommon.LockState_Move.Count > 0)
            {
                continue;
            }
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            virusCommon.speedsBuff.Add(run, speedP);
            ps.Play();
            yield return new WaitForSeconds(skillDuring);
            virusCommon.speedsBuff.Remove(run);
            ps.Stop();
        }
    }
}
