/*
 * A chain step that can drive a Camera's background colour along a Gradient for During seconds. It
 * then restores the colour the camera had at the start and continues the chain. With controlColor
 * off, it acts as a plain delay of During seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace People
{
    public class PeopleCamera : PeopleBase
    {
        public Camera target;
        public float During = 1;
        public bool realTime = false;
        public bool controlColor = false;
        [ConditionHideBool(nameof(controlColor), false)]
        public Gradient processColor = new Gradient();
        public override void Enter()
        {
            base.Enter();
            StartCoroutine(Process());
        }
        IEnumerator Process()
        {
            float t = 0;
            Color sourceColor = target.backgroundColor;
            while (t < During)
            {
                // realTime uses unscaled time, so the step still advances while Time.timeScale is
                // 0.
                t += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
                yield return null;

                // Progress is t / During; with During 2, a frame where t reaches 0.5 samples the
                // gradient at 0.25.
                if (controlColor)
                    target.backgroundColor = processColor.Evaluate(t / During);
            }

            target.backgroundColor = sourceColor;

            Exit();
        }
    }
}
