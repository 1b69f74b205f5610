/*
 * A chain step that fires the same triggers and bool parameters on every listed Animator. With no
 * delays, everything is applied in one frame and the chain continues immediately. With delays, a
 * coroutine handles the Animators one at a time and continues the chain only after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace People
{
    public class PeopleAnimator : PeopleBase
    {
        [ArrayEx]
        public Animator[] animators = new Animator[1];
        public float[] delays;
        public class AnimatorPara
        {
            public string name;
        }
        [System.Serializable]
        public class AnimatorParaTrigger : AnimatorPara
        {
        }
        [System.Serializable]
        public class AnimatorParaBool : AnimatorPara
        {
            public bool value;
        }

        public AnimatorParaTrigger[] animatorParaTriggers;
        public AnimatorParaBool[] animatorParaBools;
        public override void Enter()
        {
            base.Enter();

            // An empty delays array selects the synchronous path, so Exit runs before Enter
            // returns.
            if (0 == delays.Length)
            {
                foreach (var animator in animators)
                {
                    // For each Animator, triggers are set before bools.
                    foreach (var para in animatorParaTriggers)
                        animator.SetTrigger(para.name);
                    foreach (var para in animatorParaBools)
                        animator.SetBool(para.name, para.value);
                }
                Exit();
            }
            else
            {
                StartCoroutine(process());
            }
        }

        IEnumerator process()
        {
            for (int i = 0; i < animators.Length; i++)
            {
                // Waits add up, and an index past the end reuses the last delay. For example,
                // delays {0.5, 1} with three animators waits 0.5, then 1, then 1 scaled seconds,
                // so they fire at about 0.5, 1.5 and 2.5 seconds.
                yield return new WaitForSeconds(delays[System.Math.Min(i, delays.Length - 1)]);
                var animator = animators[i];
                foreach (var para in animatorParaTriggers)
                    animator.SetTrigger(para.name);
                foreach (var para in animatorParaBools)
                    animator.SetBool(para.name, para.value);
            }
            Exit();
        }
    }
}
