/*
 * Gives a virus a swallowing skill. It triggers on touching a smaller virus that has no eat skill
 * of its own, while off cooldown and with neither side locked. The target is pulled in over
 * eatDuring seconds and then replaced by a fresh copy of the eater's prefab, at the eater's size
 * level and holding the target's HP. Lock sets on VirusCommon freeze both parties during the pull,
 * and the cooldown coroutine handle doubles as the ready flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusEat : VirusAttrBase
{
    public float skillCd = 8;
    public float eatDuring = 0.5f;
    public GameObject skillEffect;

    private Coroutine CdProcess_ins;
    private void Start()
    {
        // The cooldown also starts at spawn, so nothing is eaten in the first skillCd seconds.
        CdProcess_ins = StartCoroutine(CdProcess());
    }
    private IEnumerator CdProcess()
    {
        yield return new WaitForSeconds(skillCd);
        // Clearing the handle marks the skill as ready for the collision check.
        CdProcess_ins = null;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        var targe = collision.gameObject.GetComponentInParent<VirusCommon>();
        if (targe == null)
        {
            return;
        }
        if (targe.GetComponent<VirusEat>() != null)
        {
            return;
        }
        // Only strictly smaller targets are eaten; an equal size level is skipped.
        if (targe.SizeLevel >= virusCommon.SizeLevel)
        {
            return;
        }
        if (CdProcess_ins != null)
        {
            return;
        }
        if (virusCommon.LockState_SkillUse.Count > 0)
        {
            return;
        }
        if (targe.LockState_Damage.Count > 0)
        {
            return;
        }

        CdProcess_ins = StartCoroutine(CdProcess());
        GameAreaEx.CreateObjInGameArea(skillEffect,transform.position, virusCommon.SizeLevelNode);
        virusCommon.ani.Play("ExProcess");
        StartCoroutine(EatProcess(targe));
    }

    private IEnumerator EatProcess(VirusCommon v)
    {
        // The target's locks are left in place, since the target object is destroyed at the end.
        v.LockState_Damage.Add(this);
        v.LockState_Move.Add(this);
        v.LockState_SkillUse.Add(this);
        virusCommon.LockState_Move.Add(this);
        virusCommon.LockState_Damage.Add(this);
        float t = 0;
        Vector3 aPos = v.transform.position;
        while (t < eatDuring)
        {
            yield return null;
            t += Time.deltaTime;
            // On the last frame t / eatDuring can pass 1; Vector3.Lerp clamps it, so the target
            // ends exactly at the eater's position.
            v.transform.position = Vector3.Lerp(aPos, transform.position, t / eatDuring);
        }
        // The new virus copies the eater's prefab and size level, with both Hp and MaxHP set to
        // the target's current HP. It is reported born before the target is reported dead.
        var virus = GameAreaEx.CreateObjInGameArea(virusCommon.prefab, transform.position).GetComponent<VirusCommon>();
        virus.SizeLevel = virusCommon.SizeLevel;
        virus.Hp = virus.MaxHP = v.Hp;
        Creater.Instance.VirusBorn(virus);
        Destroy(v.gameObject);
        Creater.Instance.VirusDeath(v);
        virusCommon.LockState_Move.Remove(this);
        virusCommon.LockState_Damage.Remove(this);
    }
}
