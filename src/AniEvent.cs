/*
 * Lets animation events or other callers fire configured UnityEvents by name. Enter finds the
 * matching entry and invokes it, or logs an error when the name is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;

public class AniEvent : MonoBehaviour
{
    [Header("   仅执行第一个名字配置的项")]
    [Header("   因为重复名字的多个配置没有意义")]
    public List<EventStr> eventConfigs =new List<EventStr>()
    {
        null,
    };
    public void Enter(string eventName)
    {
        // When several entries share a name, only the first match runs.
        var node = eventConfigs.FirstOrDefault(q => q.name == eventName);
        if (node == null)
        {
            Debug.LogError($"事件名{eventName}不存在于{name}的配置");
            return;
        }
        node.unityEvent.Invoke();
    }

    [Serializable]
    public class EventStr
    {
        public string name = "eventName";
        public UnityEvent unityEvent;
    }
}
