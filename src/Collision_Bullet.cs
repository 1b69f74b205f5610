/*
 * Runs the CollisionBase hit once per new 2D contact, on collision enter only.
 */
using UnityEngine;

public class Collision_Bullet : CollisionBase
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        EnterCollision(collision);
    }
}
