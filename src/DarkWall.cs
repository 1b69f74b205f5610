/*
 * Kills any virus that touches this wall: it reports the death and a damage amount to Creater,
 * then destroys the virus.
 */
using UnityEngine;

public class DarkWall : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        var v = collision.gameObject.GetComponentInParent<VirusCommon>();
        if (v!=null)
        {
            Creater.Instance.VirusDeath(v);
            // Subtraction applies after the product, so with Hp 50, MaxHP 100 and SizeLevel 2 the
            // amount is 50 + (100 * 2 - 1) = 249.
            Creater.Instance.VirusGotDamage(v.Hp + (v.MaxHP* (ulong)v.SizeLevel -1));
            Destroy(v.gameObject);
        }
    }
}
