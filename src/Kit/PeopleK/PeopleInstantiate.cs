/*
 * A chain step that clones each prefab and can reparent, position, rescale and activate each
 * clone, then continues the chain; the clones are not kept in a field.
 */
using UnityEngine;

namespace People
{
    public class PeopleInstantiate : PeopleBase
    {
        [ArrayEx]
        public GameObject[] prefabs = new GameObject[1];
        public bool localScaleToOne = false;
        public bool active = false;
        public bool setParent = false;
        [ConditionHideBool(nameof(setParent), false)]
        public Transform parent;

        public bool setPos = false;

        [ConditionHideBool(nameof(setPos), false)]
        public Transform pos;
        public override void Enter()
        {
            base.Enter();
            foreach (var prefab in prefabs)
            {
                var obj = Instantiate(prefab);
                if (setParent)
                {
                    // SetParent keeps the world position. The position and scale steps run after
                    // reparenting, so a localScale of one is relative to the new parent.
                    obj.transform.SetParent(parent);
                }
                if (setPos)
                {
                    obj.transform.position = pos.position;
                }
                if (localScaleToOne)
                {
                    obj.transform.localScale = Vector3.one;
                }
                // Only ever activates: with active off, a clone keeps its prefab's active state.
                if (active)
                {
                    obj.SetActive(true);
                }
            }
            Exit();
        }
    }
}
