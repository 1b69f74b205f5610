/*
 * Left/right animated weapon whose rate is paraA[0]. On activation it writes paraB[0], truncated
 * to an integer, into boomPrefab's Damage and scales boomObj by paraA[1]. Each fire spawns
 * bulletPrefab at one side's point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecondWeaponFireBall : SecondWeaponLRAniBase
{
    public CollisionBase boomPrefab;
    public GameObject boomObj;

    public override float fireSpeed => paraA[0];

    public override IEnumerator WeaponActiveProcess()
    {
        yield return StartCoroutine(base.WeaponActiveProcess());

        boomPrefab.Damage = (ulong)paraB[0];
        boomObj.transform.localScale = paraA[1] * Vector3.one;
        yield return null;
    }
    public override void LFire()
    {
        GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsL.position);
    }

    public override void RFire()
    {
        GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsR.position);
    }
}
