/*
 * Each frame, draws a LineRenderer through the positions of the viruses in curLine, and hides the
 * line when the list is unset or an entry is gone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HealLine : MonoBehaviour
{
    private LineRenderer lr;
    internal List<VirusCommon> curLine;
    private void Start()
    {
        lr = GetComponent<LineRenderer>();
    }
    private void Update()
    {
        // Unity's overloaded == makes a destroyed virus compare equal to null, so a dead endpoint
        // clears the line.
        if (curLine == null || curLine.Exists(q => q == null))
        {
            lr.positionCount = 0;
            return;
        }
        lr.positionCount = curLine.Count;
        lr.SetPositions((from q in curLine
                         where q != null
                         select q.transform.position).ToArray());
    }
}
