/*
 * A chain step that logs info to the Unity console through print, then continues the chain.
 */
using UnityEngine;

namespace People
{
    public class PeopleDebug : PeopleBase
    {
        [SerializeField] string info;
        public bool PauseGame_OnlyEditor;
        public override void Enter()
        {
            base.Enter();
            print(info);
            Exit();
        }
    }
}
