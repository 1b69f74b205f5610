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
            int t = 0;
            if (virusCommon.SizeLevel <= 1)
            {
                t = 1;
            }
            else if (virusCommon.SizeLevel >= 4)
            {
                t = -1;
            }
            else
            {
                t = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            }
            virusCommon.sizeLevelOffset = t;
            virusCommon.SizeLevel = virusCommon.SizeLevel;
            yield return new WaitForSeconds(skillStill);
            virusCommon.sizeLevelOffset = 0;
            virusCommon.SizeLevel = virusCommon.SizeLevel;
        }
    }
}
