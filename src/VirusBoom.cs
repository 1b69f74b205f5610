/*
 * Turns a size-1 virus's death into a delayed explosion. It stops Drop from destroying the object;
 * when the drop callback fires, it freezes movement, plays the charge animation, disables the
 * collider and shows a warning. One second later it spawns the blast, shakes the screen and
 * device, and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusBoom : VirusAttrBase
{
	public ParticleSystem boomInfo;
	public ParticleSystem boom;
	void Start()
	{
		virusCommon.dropEndDestroy = false;
		virusCommon.onDropEnd += () =>
		{
			virusCommon.LockState_Move.Add(this);
			StartCoroutine(Process());
		};
	}

	[ContextMenu("Test")]
	public void Test()
	{
		virusCommon.ani.Play("ExProcess");
	}

	IEnumerator Process()
	{
		virusCommon.ani.Play("ExProcess");
		virusCommon.GetComponentInChildren<UnityEngine.Collider2D>().enabled = false;
		var info = GameAreaEx.CreateObjInGameArea(boomInfo, transform.position);
		yield return new WaitForSeconds(1f);
		GameAreaEx.CreateObjInGameArea(boom, transform.position);
		SingleMono<GameBac>.Instance.Shock();
		SingleMono<GameArea>.Instance.Shock();
		SingleMono<GameManager>.Instance.NativeShock(0.02f);
		Destroy(gameObject);
	}
}
