/*
 * Makes a virus chase the player while the player is within followRange. A coroutine re-checks
 * every 0.2 seconds and sets target. Update then moves toward target at followSpeedP times the
 * virus's current speed and turns the trail effect to point behind. While chasing, the skill holds
 * its own move lock, and it drops that lock before each check so the lock does not count against
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusFollow : VirusAttrBase
{
    public ParticleSystem tail;
    public float followRange;
    public float followSpeedP;
    private Transform target;
    private ParticleSystem tail_ins;
    IEnumerator Start()
    {
        tail_ins = Instantiate(tail,virusCommon.SizeLevelNode);
        tail_ins.transform.localPosition = Vector3.zero;
        tail_ins.gameObject.SetActive(true);
        // A private key, so this skill's entry in LockState_Move can be removed without touching
        // other lockers' entries.
        object lockA = new object();
        bool state = false;
        while (true)
        {
            if (state)
            {
                target = Player.Instance.transform;
                if (!tail_ins.isPlaying)
                {
                    tail_ins.Play();
                }
            }
            else
            {
                target = null;
                if (tail_ins.isPlaying)
                {
                    tail_ins.Stop();
                }
            }
            yield return new WaitForSeconds(0.2f);
            // Removed first, because otherwise the Count > 0 test below would see this skill's own
            // lock and end the chase after one cycle.
            virusCommon.LockState_Move.Remove(lockA);
            state = false;
            if (virusCommon.LockState_Move.Count > 0)
            {
                continue;
            }
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            if (Vector2.Distance(Player.Instance.transform.position, transform.position) > followRange)
            {
                continue;
            }
            virusCommon.LockState_Move.Add(lockA);
            state = true;
        }
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }
        Vector3 dir = (target.position - transform.position).normalized;
        transform.Translate(dir * followSpeedP * virusCommon.SpeedCur * Time.deltaTime, Space.World);
        // LookRotation with forward as the view axis and -dir as up turns the trail's up axis away
        // from the movement direction.
        tail_ins.transform.rotation = Quaternion.LookRotation(Vector3.forward,-dir);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, followRange);
    }
}
