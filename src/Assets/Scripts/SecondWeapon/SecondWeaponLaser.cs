/*
 * While activated, spawns a beam every 1/paraA[1] seconds (0.25 s for a value of 4), but only when
 * the player is in Game mode and pressing. DisActiveWeapon's StopAllCoroutines ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecondWeaponLaser : SecondWeaponBase
{
    public GameObject bulletPrefab;
    public Transform firePoint;
    public float stillDuring = .5f;
    public override IEnumerator WeaponActiveProcess()
    {
        while (true)
        {
            if (SingleMono<Player>.Instance.activeState == Player.ActiveState.Game && SingleMono<Player>.Instance.keyDown)
            {
                var go = GameAreaEx.CreateObjInGameArea(bulletPrefab, firePoint.position, transform);
                // The x scale grows by paraA[0], and the damage is paraB[0], truncated.
                go.transform.localScale += Vector3.right * paraA[0];
                go.GetComponentInChildren<Collision_Bullet>().Damage = (ulong)paraB[0];
               Destroy(go, stillDuring);
            }
            yield return new WaitForSeconds(1 / paraA[1]);
        }
    }
}
