/*
 * Base for virus add-on behaviours; on first use it finds the VirusCommon on the same GameObject
 * and caches it.
 */
using UnityEngine;

public class VirusAttrBase : MonoBehaviour
{
	VirusCommon _virusCommon;
	protected VirusCommon virusCommon
	{
		get
		{
			if (_virusCommon == null)
			{
				_virusCommon = GetComponent<VirusCommon>();
			}
			return _virusCommon;
		}
	}
}
