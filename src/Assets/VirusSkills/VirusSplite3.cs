/*
 * Sets the virus's spliteCount to 3 once, at Start.
 */
using UnityEngine;

public class VirusSplite3 : VirusAttrBase
{
    void Start()
    {
        virusCommon.spliteCount = 3;
    }
}
