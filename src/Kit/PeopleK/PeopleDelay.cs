/*
 * A chain step that waits a fixed or random time, in scaled or real seconds, before continuing the
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace People
{
    public class PeopleDelay : PeopleBase
    {
        public bool realTime = false;
        public Vector2 randomRange;
        public override void Enter()
        {
            base.Enter();
            StartCoroutine(Process());
        }
        IEnumerator Process()
        {
            // A random wait is used only when x < y. For example, (1, 3) waits between 1 and 3
            // seconds, while (2, 0) or (2, 2) waits exactly 2.
            float value = randomRange.x < randomRange.y ?
                Random.Range(randomRange.x, randomRange.y) : randomRange.x;

            if (realTime)
                yield return new WaitForSecondsRealtime(value);
            else
                yield return new WaitForSeconds(value);

            Exit();
        }
    }
}
