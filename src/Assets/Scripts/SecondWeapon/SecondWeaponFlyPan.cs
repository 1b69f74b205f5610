/*
 * Left/right animated weapon with rate paraA[1]. Each shot spawns bulletPrefab at one side,
 * multiplies its scale by paraA[0] and sets its DestroyAfterHpOver from paraB[0].
 */
using UnityEngine;

public class SecondWeaponFlyPan : SecondWeaponLRAniBase
{
   
    public override float fireSpeed => paraA[1];

    public override void LFire()
    {
        var go = GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsL.position);
        go.transform.localScale *= paraA[0];
        go.GetComponent<Collision_Bullet>().DestroyAfterHpOver = paraB[0];
    }

    public override void RFire()
    {
        var go = GameAreaEx.CreateObjInGameArea(bulletPrefab, firePointsR.position);
        go.transform.localScale *= paraA[0];
        go.GetComponent<Collision_Bullet>().DestroyAfterHpOver = paraB[0];
    }
}
