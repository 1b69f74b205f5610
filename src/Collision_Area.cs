/*
 * A short-lived damage area that runs the CollisionBase hit on every contact frame and destroys
 * itself after stillTime seconds; each target is still hit once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Collision_Area : CollisionBase
{
    public float stillTime = 0.1f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(stillTime);
        Destroy(gameObject);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        EnterCollision(collision);
    }
}
