/*
 * Homing movement. Each frame, if no target is set, it picks the player or the nearest live virus.
 * It then turns toward the target at turnSpeed degrees per second and moves forward along its up
 * axis. Wall handling is inherited from MoveBase.
 */
using System.Linq;
using UnityEngine;

public class Move_Follow : MoveBase
{
    public Transform target;
    public float speed;
    public float turnSpeed = 2;

    public enum TargetType
    {
        Player,
        Virus
    }

    public TargetType targetType;
    Vector2 dirCur = Vector2.up;

    void Update()
    {
        if (target == null)
        {
            // Retargets only when the current target is null, which includes a target that has
            // been destroyed.
            switch (targetType)
            {
                case TargetType.Player:
                    target = SingleMono<Player>.Instance.transform;
                    break;
                case TargetType.Virus:
                {
                    var pos = transform.position;
                    // Nearest by 2D distance; FirstOrDefault gives null when no virus is alive,
                    // and the object then stays still this frame.
                    var nearest = SingleMono<Creater>.Instance.virusesLive
                        .OrderBy(q => Vector2.Distance(q.transform.position, pos)).FirstOrDefault();

                    if (nearest != null)
                    {
                        target = nearest.transform;
                    }
                }
                    break;
            }
        }


        if (target == null)
        {
            return;
        }

        var dir = target.position - transform.position;
        dir = (Vector2)dir;
        // A 5-degree dead zone causes no turn for small errors. Beyond it the rate is fixed, so
        // turnSpeed 180 turns 3 degrees per frame at 60 fps.
        var angle = Vector2.SignedAngle(transform.up, dir);
        if (angle > 5f)
        {
            transform.Rotate(Vector3.forward * turnSpeed * Time.deltaTime);
        }
        else if (angle < -5f)
        {
            transform.Rotate(Vector3.forward * -turnSpeed * Time.deltaTime);
        }
        transform.Translate(transform.up * speed * Time.deltaTime, Space.World);
        Debug.DrawLine(transform.position, target.position);
        Debug.DrawLine(transform.position, transform.position + transform.up, Color.red);
    }
}
