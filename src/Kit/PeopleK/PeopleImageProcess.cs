/*
 * A chain step that can tint a main Image and extra Images along a Gradient over During seconds.
 * Their original colours are restored at the end of each pass. The pass can repeat a set number of
 * times, and the chain continues after the last one. With controlColor off, each pass is only a
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Img = UnityEngine.UI.Image;
namespace People
{
    public class PeopleImageProcess : PeopleBase
    {
        public Img target;
        [ArrayEx]
        public Img[] targetsEx;
        public float During = 1;
        public bool realTime = false;
        public bool loop = false;
        [ConditionHideBool(nameof(loop), false)]
        public int loopCount;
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
            int loopsLeft = 1;
            if (loop)
            {
                // With loop on, a loopCount of 0 means 9999 passes. For example, loopCount 3 with
                // During 1 runs three one-second passes, about 3 s before Exit.
                loopsLeft = loopCount == 0 ? 9999 : loopCount;
            }
            while (loopsLeft > 0)
            {
                loopsLeft--;
                float t = 0;
                // Colours are captured at the start of every pass; since the previous pass
                // restored them, each pass starts from the same colours.
                Color sourceColor = target.color;
                Color[] sourceColorsEx = System.Array.ConvertAll(targetsEx, q => q.color);
                while (t < During)
                {
                    t += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
                    yield return null;
                    System.Action<Img> act = image =>
                    {
                        // The main image and every extra image receive the same sampled colour
                        // each frame.
                        if (controlColor)
                            image.color = processColor.Evaluate(t / During);
                    };
                    act(target);
                    foreach (var img in targetsEx)
                    {
                        act(img);
                    }
                }
                target.color = sourceColor;
                for (int i = 0; i < targetsEx.Length; i++)
                    targetsEx[i].color = sourceColorsEx[i];
            }

            Exit();
        }
    }
}
