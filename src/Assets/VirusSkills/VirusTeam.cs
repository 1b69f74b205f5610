/*
 * Lets a virus gather others onto its link points. Each frame, while the virus is not damage- or
 * skill-locked and a link point is free, it finds viruses within skillRange on checkMask. A
 * candidate must lack a damage lock, lack this skill and not be linked already, and each one is
 * given the nearest free point. LinkProcess then locks the linked virus, glides it onto the point
 * over linkDuring seconds, lifts its damage lock and pins it there every frame. OnDestroy releases
 * the locks this skill holds on linked viruses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VirusTeam : VirusAttrBase
{
    /// <summary>
    /// Pairs a link point with the virus occupying it; a null virus marks the point as free.
    /// </summary>
    public class Str
    {
        public Transform linkPoint;
        public VirusCommon virus;
    }
    public float skillRange = 2.5f;
    public float linkDuring = 0.5f;
    public LayerMask checkMask;
    [ArrayEx] public Transform[] linkPoints;
    public Str[] usedLinks;
    IEnumerator Start()
    {
        // One slot per linkPoints entry, built before the coroutine's first yield.
        usedLinks = (from q in linkPoints
                     select new Str()
                     {
                         linkPoint = q,
                         virus = null,
                     }).ToArray();
        while (true)
        {
            yield return null;
            if (virusCommon.LockState_Damage.Count > 0)
            {
                continue;
            }
            if (virusCommon.LockState_SkillUse.Count > 0)
            {
                continue;
            }
            // 检查连接
            if (usedLinks.FirstOrDefault(q => q.virus == null) == null)
            {
                continue;
            }

            // 连接
            foreach (var v in from q in Physics2D.OverlapCircleAll(transform.position, skillRange, checkMask)
                              let v = q.GetComponentInParent<VirusCommon>()
                              where v != null && v.LockState_Damage.Count == 0 && v.GetComponent<VirusTeam>() == null
                                && !usedLinks.Any(q2 => q2.virus == v)
                              select q.GetComponentInParent<VirusCommon>())
            {
                // Slots are sorted by their point's distance to this virus, so each new link takes
                // the closest free point.
                var link = usedLinks.OrderBy(q => Vector3.Distance(q.linkPoint.position, transform.position))
                    .FirstOrDefault(q => q.virus == null);
                // When candidates outnumber free points, the pass ends here.
                if (link == null)
                {
                    break;
                }
                link.virus = v;
                StartCoroutine(LinkProcess(link.linkPoint, v));

            }
        }
    }

    void OnDestroy()
    {
        foreach (var link in usedLinks)
        {
            var v = link.virus;
            if (v==null)
            {
                continue;
            }
            v.LockState_SkillUse.Remove(this);
            v.LockState_Move.Remove(this);
            v.LockState_Damage.Remove(this);
        }
    }

    IEnumerator LinkProcess(Transform linkPoint,VirusCommon virus)
    {
        virus.LockState_SkillUse.Add(this);
        virus.LockState_Move.Add(this);
        virus.LockState_Damage.Add(this);
        float t = 0;
        Vector3 posA = virus.transform.position;
        // Half the difference between the linked virus's scale and the first size level's scale,
        // used to push bigger viruses out along the point's up axis. Example: a scale of 1.6
        // against a base of 1 gives 0.3.
        float offset = (virus.SizeLevelNode.localScale.x- GameConfig.Instance.virusSizeLevels[0].scale)/2;
        while (t < linkDuring)
        {
            yield return null;
            // A destroyed virus compares equal to null and ends the glide.
            if (virus == null)
            {
                break;
            }
            t += Time.deltaTime;
            virus.transform.position = Vector3.Lerp(posA, linkPoint.position + offset*linkPoint.up, t/linkDuring);
        }
        // Only the damage lock is lifted here; the move and skill-use locks stay until OnDestroy.
        virus.LockState_Damage.Remove(this);
        // Pinning goes on until the linked virus is destroyed.
        while (true)
        {
            yield return null;
            if (virus == null)
            {
                yield break;
            }
            virus.transform.position = linkPoint.position + offset * linkPoint.up;
        }
    }
}
