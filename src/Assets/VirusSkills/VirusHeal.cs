/*
 * Heals nearby viruses. Every skillEveryTime seconds it adds the player's FireDamage to up to
 * maxTargetCount viruses within skillRange on skillTargetMask. It skips viruses under a damage
 * lock and other healers. Each frame it also points one pooled HealLine at each current candidate.
 * Both loops pause while the healer holds a skill-use lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VirusHeal : VirusAttrBase
{
    public float skillRange = 2.5f;
    public float skillEveryTime = 0.5f;
    public int maxTargetCount = 3;
    public HealLine healLine;
    private HealLine[] healLineIns;
    public ParticleSystem healEffect;
    public LayerMask skillTargetMask;
    void OnDestroy()
    {
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, skillRange);
    }
    IEnumerator Start()
    {
        // The pool is filled before the first yield, and Unity runs a coroutine Start up to its
        // first yield before any Update, so healLineIns is already filled when Update first reads
        // it.
        healLineIns = new HealLine[maxTargetCount];
        for (int i = 0; i < healLineIns.Length; i++)
        {
            // Lines are parented to this virus, so they are destroyed along with it.
            healLineIns[i] = GameAreaEx.CreateObjInGameArea(healLine, transform.position, transform).GetComponent<HealLine>();
        }

        while (true)
        {
            yield return new WaitForSeconds(skillEveryTime);
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            int cur = 0;
            // A virus with several colliders in range appears once per collider, so it can take
            // more than one of the slots.
            foreach (var q in from q in Physics2D.OverlapCircleAll(transform.position, skillRange, skillTargetMask)
                              let v = q.GetComponentInParent<VirusCommon>()
                              where v != null && v.LockState_Damage.Count == 0 && v.GetComponent<VirusHeal>()==null
                              select q.GetComponentInParent<VirusCommon>())
            {
                // Because of the post-increment, with maxTargetCount 3 the values 0, 1 and 2 pass
                // and the fourth candidate breaks the loop, so at most three are healed.
                if (cur ++ >= maxTargetCount)
                {
                    break;
                }
                GameAreaEx.CreateObjInGameArea(healEffect, q.transform.position, q.SizeLevelNode);
                q.Hp += Player.Instance.FireDamage;
            }
        }
    }
    void Update()
    {
        if (virusCommon.LockState_SkillUse.Count > 0)
        {
            return;
        }

        // 设置血量线
        var virus = (from q in Physics2D.OverlapCircleAll(transform.position, skillRange, skillTargetMask)
                     let v = q.GetComponentInParent<VirusCommon>()
                     where v != null && v.LockState_Damage.Count == 0 && v.GetComponent<VirusHeal>()==null
                     select q.GetComponentInParent<VirusCommon>()).ToArray();
        // Slots beyond the number of viruses found get a null line, which HealLine draws as
        // nothing.
        for (int i = 0; i < maxTargetCount; i++)
        {
            if (i < virus.Length)
            {
                healLineIns[i].curLine = new List<VirusCommon>()
                {
                    virusCommon,virus[i]
                };
            }
            else
            {
                healLineIns[i].curLine = null;
            }
        }
    }
}
