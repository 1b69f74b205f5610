/*
 * Self-regeneration: each skillEveryTime seconds the virus adds the player's FireDamage to its own
 * HP and plays a recovery effect. It heals only once skillWaitNoDamage seconds have passed without
 * a damage event, and only while no damage or skill-use lock is held. Each onGotDamage call
 * restarts the quiet-period coroutine, and while its handle is non-null healing is held off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusHealSelf : VirusAttrBase
{
    public float skillWaitNoDamage = 1f;
    public float skillEveryTime = 0.5f;
    public ParticleSystem recoverEffect_ins;
    private Coroutine skillWaitNoDamageProcess_ins;

    private IEnumerator Start()
    {
        virusCommon.onGotDamage += () =>
        {
            if (skillWaitNoDamageProcess_ins != null)
            {
                // Stopping the running wait before starting a new one makes the quiet period count
                // from the latest hit.
                StopCoroutine(skillWaitNoDamageProcess_ins);
            }

            skillWaitNoDamageProcess_ins = StartCoroutine(SkillWaitNoDamageProcess());
        };
        // Starts true, so one heal happens immediately at Start, before any check.
        bool state = true;
        while (true)
        {
            if (state)
            {
                // 启用特效
                if (!recoverEffect_ins.isPlaying)
                {
                    recoverEffect_ins.Play();
                }
                // 技能
                virusCommon.Hp += Player.Instance.FireDamage;
            }
            else
            {
                // 关闭特效
                if (recoverEffect_ins.isPlaying)
                {
                    recoverEffect_ins.Stop();
                }
            }
            yield return new WaitForSeconds(skillEveryTime);
            // Reset each cycle, so healing continues only if every check below passes.
            state = false;
            if (virusCommon.LockState_Damage.Count > 0)
            {
                continue;
            }
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            if (skillWaitNoDamageProcess_ins != null)
            {
                continue;
            }
            state = true;
        }
    }
    IEnumerator SkillWaitNoDamageProcess()
    {
        yield return new WaitForSeconds(skillWaitNoDamage);
        skillWaitNoDamageProcess_ins = null;
    }
}
