/*
 * A chain step that gives each listed Rigidbody2D an impulse along an up direction and can
 * overwrite its spin, then continues the chain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace People
{
    public class PeopleForce2D : PeopleBase
    {
        [ArrayEx]
        public List<Rigidbody2D> targets = new List<Rigidbody2D>() { null };
        public float force = 0;
        public bool setAngularVelocity = false;
        [ConditionHideBool(nameof(setAngularVelocity), false)]
        public float angularVelocity = 0;
        [Header("there Y axis as dir")]
        public Transform dir;
        public override void Enter()
        {
            base.Enter();

            foreach (var target in targets)
            {
                // The direction is dir's up axis, or this transform's up when dir is unset. For
                // example, force 5 with up (0, 1, 0) adds an impulse of (0, 5); the z part is
                // dropped in the Vector2 conversion.
                target.AddForce((dir != null ? dir.up : transform.up) * force, ForceMode2D.Impulse);
                if (setAngularVelocity)
                {
                    // Replaces the current angular velocity rather than adding to it.
                    target.angularVelocity = angularVelocity;
                }
            }
            Exit();
        }
    }
}
