/*
 * A chain step that destroys the listed objects, or its own GameObject when the list is empty or
 * starts with null, then continues the chain.
 */
using UnityEngine;

namespace People
{
    public class PeopleDestroy : PeopleBase
    {
        [SerializeField][ArrayEx]
        UnityEngine.Object[] targets = new UnityEngine.Object[1];
        public bool Immediate = false;

        public override void Enter()
        {
            base.Enter();
            // Only the first slot is checked. The replacement is stored in the field, so later
            // calls keep targeting this GameObject.
            if (0 == targets.Length || targets[0] == null)
            {
                targets = new UnityEngine.Object[]{
                    gameObject
                };
            }

            foreach (var target in targets)
            {
                // Destroy is deferred to the end of the frame, so Exit still passes control on
                // this frame even when this GameObject is the target.
                if (false == Immediate)
                    Destroy(target);
                else
                    DestroyImmediate(target);
            }
            Exit();
        }
    }
}
