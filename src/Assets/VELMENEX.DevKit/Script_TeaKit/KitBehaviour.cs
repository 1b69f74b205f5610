/*
 * A one-time initialisation hook for MonoBehaviours: DoInit calls the overridable OnInit on its
 * first call only, and later calls do nothing.
 */
using UnityEngine;

namespace VELMENEX.DevKit
{
	public class KBI<T> : KitBehaviour where T : KBI<T> { }
	public class KitBehaviour : MonoBehaviour
	{
		private bool isInit = false;

		public void DoInit()
		{
			if (!isInit)
			{
				isInit = true;
				OnInit();
			}
		}
		public virtual void OnInit()
		{
		}
	}
}
