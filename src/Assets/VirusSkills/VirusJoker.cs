/*
 * Every skillCd seconds, shifts the virus's size level offset by one step for skillStill seconds
 * and then resets it to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusJoker : VirusAttrBase
{
    public float skillCd = 8;
    public float skillStill = 5;
    IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(skillCd);
            int offset = 0;
            // Level 1 or below always grows and level 4 or above always shrinks. Levels in between
            // pick a direction at random, since integer Random.Range(0, 2) returns 0 or 1.
            if (virusCommon.SizeLevel <= 1)
            {
                offset = 1;
            }
            else if (virusCommon.SizeLevel >= 4)
            {
                offset = -1;
            }
            else
            {
                offset = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            }
            virusCommon.sizeLevelOffset = offset;
            // Re-assigning SizeLevel to itself runs the property setter after the offset change.
            virusCommon.SizeLevel = virusCommon.SizeLevel;
            yield return new WaitForSeconds(skillStill);
            virusCommon.sizeLevelOffset = 0;
            virusCommon.SizeLevel = virusCommon.SizeLevel;
        }
    }
}
