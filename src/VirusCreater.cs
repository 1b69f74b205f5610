/*
 * Gives a virus a spawning skill. Every skillCd seconds, if the virus is above size 1 and not
 * skill-locked, it releases three size-1 copies of its prefab 0.8 s apart. Each copy gets a tenth
 * of its MaxHP (at least 1) and is registered with Creater.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusCreater : VirusAttrBase
{
	public float skillCd = 5;
	public GameObject skillEffect;

	IEnumerator Start()
	{
		while (true)
		{
			yield return new WaitForSeconds(skillCd);
			if (virusCommon.SizeLevel == 1)
			{
				continue;
			}
			if (virusCommon.LockState_SkillUse.Count > 0)
			{
				continue;
			}
			for (int i = 0; i < 3; i++)
			{
				var nodeEffect = GameAreaEx.CreateObjInGameArea(skillEffect, transform.position);

				var node = GameAreaEx.CreateObjInGameArea(virusCommon.prefab, transform.position).GetComponent<VirusCommon>();

				var hpNew = virusCommon.MaxHP / 10;
				if (hpNew <= 0)
				{
					hpNew = 1;
				}

				node.SizeLevel = 1;
				node.Hp = node.MaxHP = hpNew;
				SingleMono<Creater>.Instance.VirusBorn(node);

				yield return new WaitForSeconds(0.8f);
				// Ends the burst if this virus was destroyed during the wait.
				if (this.virusCommon == null)
				{
					yield break;
				}
			}
		}
	}
}
