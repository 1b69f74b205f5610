/*
 * Moves the bullet upward at speed units per real second and destroys it when it collides with an
 * object on the UI layer.
 */
using UnityEngine;

public class Bullet_ani : MonoBehaviour
{
    public float speed;
    private void Update()
    {
        transform.Translate(Vector3.up * Time.unscaledDeltaTime * speed);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer != LayerMask.NameToLayer("UI"))
            return;
        Destroy(gameObject);
    }
}
