/*
 * Base for per-type scene singletons. Awake registers the component as Instance according to
 * singleMode, destroying either the existing instance or the newcomer, and can mark it to survive
 * scene loads. SingletonConfigInResource gives lazy, cached access to one ScriptableObject asset
 * per type.
 */
using UnityEngine.Events;
using UnityEngine;
using System.Net.Mime;
using DG.Tweening;

public class SingleMono<T> : MonoBehaviour where T : SingleMono<T>
{
	public enum SingleMode
	{
		Delete_New,
		Delete,
		New,
		NoDelete,
		None,
		Replace_Old2New,
	}

	protected static T _instance;

	public static T Instance
	{
		get { return _instance; }
	}

	public virtual SingleMode singleMode
	{
		get { return SingleMode.None; }
	}

	bool dontDestroyOnLoad_old;
	public bool dontDestroyOnLoad = true;

	protected virtual bool Awake()
	{
		if (singleMode == SingleMode.None)
		{
			return true;
		}
		// Delete_New and New both destroy the old instance's object and register the new one.
		// NoDelete and Replace_Old2New destroy nothing and simply overwrite Instance.
		if (singleMode == SingleMode.Delete_New)
		{
			if (_instance != null)
			{
				Destroy(_instance.gameObject);
			}
		}
		else if (singleMode == SingleMode.Delete || singleMode == SingleMode.New)
		{
			if (_instance != null)
			{
				// Delete keeps the first instance and removes the newcomer.
				if (singleMode == SingleMode.Delete)
				{
					Destroy(gameObject);
					return false;
				}
				else
				{
					Destroy(_instance.gameObject);
				}
			}
		}
		_instance = (T)this;
		dontDestroyOnLoad_old = dontDestroyOnLoad;
		if (dontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		return true;
	}

	public void Start()
	{
		// Applies dontDestroyOnLoad if it was switched on between Awake and Start.
		if (dontDestroyOnLoad_old != dontDestroyOnLoad)
		{
			if (dontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
		// In None mode neither Awake nor Start registers the component, so Instance stays null for
		// such types.
		if (singleMode == SingleMode.None)
		{
			return;
		}
		if (_instance == null)
		{
			_instance = this as T;
		}
	}

}

public class SingletonConfigInResource<T> : ScriptableObject where T : ScriptableObject
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				// The asset is loaded once per type and cached in the static field.
				instance = ResourceAssistT.LoadScirptableOnTResource<T>();
			}
			return instance;
		}
	}
}
