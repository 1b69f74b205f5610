/*
 * A chain step that shuffles the positions of a group of Transforms RandomCount times across
 * StillTime seconds, sliding each one to its new spot, then continues the chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace People
{
    public class PeopleTransformProcess : PeopleBase
    {
        [ArrayEx]
        public Transform[] targets = new Transform[1];
        public float StillTime = 5;
        public int RandomCount = 10;
        public bool RealTime = false;

        public override void Enter()
        {
            base.Enter();
            StartCoroutine(Process());
        }

        IEnumerator Process()
        {
            // For example, StillTime 5 and RandomCount 10 give ten rounds of 0.5 s each;
            // RandomCount 0 skips the loop and exits at once.
            float wait = StillTime / RandomCount;
            for (int i = 0; i < RandomCount; i++)
            {
                List<Coroutine> coroutines = new();
                var posA = targets.Select(q => q.position).ToArray();
                // posB is a shuffled copy of the current positions, so the targets trade places,
                // and a target may draw its own spot.
                var posB = posA.OrderBy(q => Random.Range(0f, 10f)).ToArray();

                for (int j = 0; j < posB.Length; j++)
                {
                    coroutines.Add(StartCoroutine(moveTarget(targets[j], posB[j], wait)));
                }

                if (RealTime)
                    yield return new WaitForSecondsRealtime(wait);
                else
                    yield return new WaitForSeconds(wait);

                // Movers are stopped at the end of each round and positions are read again at the
                // start of the next, so a mover cut short starts from where it stopped.
                foreach (var coroutine in coroutines)
                {
                    StopCoroutine(coroutine);
                }
                coroutines.Clear();
            }

            Exit();
        }

        IEnumerator moveTarget(Transform tar, Vector3 posB, float during)
        {
            float t = 0;
            var posA = tar.position;
            while (t < during)
            {
                yield return null;
                // Time is added after the yield, so the first move happens one frame after the
                // round starts.
                t += RealTime ? Time.unscaledDeltaTime : Time.deltaTime;
                tar.position = Vector3.Lerp(posA, posB, t / during);
            }
        }
    }
}
