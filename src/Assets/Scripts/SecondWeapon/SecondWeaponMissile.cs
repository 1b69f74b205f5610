/*
 * Left/right animated weapon with rate paraA[1]. On activation it writes paraB[0], truncated, into
 * the explosion's Damage and scales boomObj uniformly by paraA[0]. The TT context-menu command
 * calls Animator.Rebind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecondWeaponMissile : SecondWeaponLRAniBase
{
    public GameObject boomObj;
    public CollisionBase boom;
    public override float fireSpeed => paraA[1];

    [ContextMenu("TTT")]
    public void TT()
    {
        GetComponent<Animator>().Rebind();
    }

    public override void LFire()
    {
        GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsL.position);
    }

    public override void RFire()
    {
        GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsR.position);
    }

    public override IEnumerator WeaponActiveProcess()
    {
        yield return StartCoroutine(base.WeaponActiveProcess());

        boom.Damage = (ulong)paraB[0];
        boomObj.transform.localScale = paraA[0] * Vector3.one;
        yield return null;
    }
}
