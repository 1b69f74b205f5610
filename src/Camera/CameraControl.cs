/*
 * Shakes the camera's position with DOTween when the saved shake setting is on, then sets it back
 * to the position recorded in Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CameraControl : SingleMono<CameraControl>
{
    /// <summary>
    /// 震动时间
    /// </summary>
    public float during = 1.5f;

    /// <summary>
    /// 震动强度
    /// </summary>
    public int Force = 10;

    public Vector3 shockForce;

    private Vector3 sPos;
    public override SingleMode singleMode => SingleMode.Replace_Old2New;

    private void Start()
    {
        sPos = transform.position;
    }

    public void Shock()
    {
        if (SingleMono<GameManager>.Instance.saveData.ShakeOn)
        {
            Debug.LogError("sss");
            // shockForce gives the per-axis strength and Force the vibrato; on completion
            // localPosition is set to sPos, the world position read in Start.
            transform.DOShakePosition(during, shockForce, Force).OnComplete(()=>
            {
                transform.localPosition = sPos;
            });
        }
    }
}
