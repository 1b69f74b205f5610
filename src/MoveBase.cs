/*
 * Destroys this object when it hits a wall tagged WallSide, WallU or WallD, unless
 * DestroyOnCollisionWall is off.
 */
using UnityEngine;

public class MoveBase : MonoBehaviour
{
    public bool DestroyOnCollisionWall = true;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        string tag = collision.gameObject.tag;
        if (tag == "WallSide" || tag == "WallU" || tag == "WallD")
        {
            if (DestroyOnCollisionWall)
            {
                Destroy(gameObject);
            }
        }
    }
}
