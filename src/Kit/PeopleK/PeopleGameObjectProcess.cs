/*
 * A variant that applies enableState to the targets one at a time, spread over ProcessTime and
 * optionally in shuffled order, then continues the chain after the last wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace People
{
    public class PeopleGameObjectProcess : PeopleGameObject
    {
        public float ProcessTime = 0;
        public bool randomOrder = true;
        public override void Enter()
        {
            // Does not call base.Enter, so the targets are not all switched at once.
            StartCoroutine(Process());
        }

        IEnumerator Process()
        {
            if (randomOrder)
            {
                // Sorting by a random key shuffles the list, and the field keeps the new order for
                // later calls.
                targets = targets.OrderBy(q => Random.Range(0f, 1f)).ToList();
            }
            // For example, ProcessTime 2 with four targets waits 0.5 s after each one; with no
            // targets, the loop never runs and Exit follows at once.
            float wait = ProcessTime / targets.Count;
            foreach (var target in targets)
            {
                target.SetActive(enableState);
                yield return new WaitForSeconds(wait);
            }
            Exit();
        }
    }
}
