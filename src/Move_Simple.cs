/*
 * Moves at a constant local speed each frame. Start adds an opening push toward initMove whose
 * multiplier falls from 4 to 0 over initMoveDuring, covering about twice initMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Move_Simple : MoveBase
{
    public float initMoveDuring = 0.5f;
    public Vector2 speed;
    internal Vector2 initMove;

    public IEnumerator Start()
    {
        float t = 0;
        var speed_ = initMove / initMoveDuring;
        // Ends before a frame would run past initMoveDuring.
        while (t + Time.deltaTime < initMoveDuring)
        {
            yield return null;
            t += Time.deltaTime;
            var k = (1 - t / initMoveDuring) * 4;
            transform.Translate(speed_ * Time.deltaTime * k);
        }
    }

    void Update()
    {
        transform.Translate(speed * Time.deltaTime);
    }
}
