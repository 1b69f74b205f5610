/*
 * Makes a virus react to touching another one. If neither virus is locked and both are inside the
 * game area, it plays the charge animation and turns its direction away from the other virus. This
 * happens at most once per collisionCd seconds.
 */
using UnityEngine;

public class VirusCollision : VirusAttrBase
{

	public float collisionCd = 1;
	float lastCollisionTime;

	private void OnCollisionStay2D(Collision2D collision)
	{
		if (virusCommon.LockState_SkillUse.Count > 0)
		{
			return;
		}
		var other = collision.gameObject.GetComponentInParent<VirusCommon>();
		var tag = collision.gameObject.tag;
		if (tag != "Virus")
		{
			return;
		}
		if (!(virusCommon.inGameArea && other.inGameArea))
		{
			return;
		}
		if (other.LockState_Damage.Count > 0)
		{
			return;
		}
		if (Time.time - lastCollisionTime < collisionCd)
		{
			return;
		}
		lastCollisionTime = Time.time;

		//碰到之后炸
		virusCommon.ani.Play("ExProcess");
		virusCommon.SetMoveDir(
			(Vector2)transform.position - (Vector2)collision.transform.position);

	}
}
