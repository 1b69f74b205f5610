/*
 * A chain step that moves objects so a source point lands on a target Transform along the chosen
 * axes, with each moved object keeping its offset from the source. It can also set rotation from
 * the target plus an extra Euler offset. The moved objects and the source default to this
 * GameObject, and the target can be picked at random from a list. Red debug lines are drawn and
 * the applied offset is printed.
 */
using UnityEngine;

namespace People
{
    public class PeopleSetPos : PeopleBase
    {
        [ArrayEx]
        public GameObject[] targetObjs_SelfIfNull = new GameObject[1];
        public bool x = true, y = true, z = true;
        public Transform sourcePos_SelfIfNull;

        public Transform targetPos;
        [ArrayEx]
        public Transform[] targetPoss;
        public bool targetPosRandom = false;

        public bool ro = false;

        [ConditionHideBool(nameof(ro), false)]
        public float roX = 0;

        [ConditionHideBool(nameof(ro), false)]
        public float roY = 0;

        [ConditionHideBool(nameof(ro), false)]
        public float roZ = 0;

        public override void Enter()
        {
            base.Enter();
            // The defaults are written into the fields, so later calls keep using them.
            if (0 == targetObjs_SelfIfNull.Length || null == targetObjs_SelfIfNull || null == targetObjs_SelfIfNull[0])
            {
                targetObjs_SelfIfNull = new GameObject[]{
                    gameObject
                };
            }
            if (null == sourcePos_SelfIfNull)
            {
                sourcePos_SelfIfNull = transform;
            }

            // The random pick is stored in targetPos, so it stays the target until the next random
            // call.
            if (targetPosRandom)
            {
                targetPos = targetPoss[Random.Range(0, targetPoss.Length)];
            }

            foreach (var targetObj in targetObjs_SelfIfNull)
            {
                var newPos = targetObj.transform.position;

                // Read before anything moves. For example, with the source at (1,0,0), the object
                // at (3,2,0), targetPos at (10,5,0), and x and y on with z off, the offset is
                // (2,2,0) and the object goes to (12,7,0). If the source is the object itself, the
                // offset is zero and it lands exactly on targetPos.
                var offset = targetObj.transform.position - sourcePos_SelfIfNull.position;

                UnityEngine.Debug.DrawLine(sourcePos_SelfIfNull.position, targetObj.transform.position, UnityEngine.Color.red);

                var tempApplyOffset = Vector3.zero;
                // An axis left off keeps the object's current coordinate and adds no offset.
                if (x)
                {
                    newPos.x = targetPos.position.x;
                    tempApplyOffset.x = offset.x;
                }

                if (y)
                {
                    newPos.y = targetPos.position.y;
                    tempApplyOffset.y = offset.y;
                }

                if (z)
                {
                    newPos.z = targetPos.position.z;
                    tempApplyOffset.z = offset.z;
                }

                print(tempApplyOffset);
                targetObj.transform.position = newPos;
                targetObj.transform.position += tempApplyOffset;
                UnityEngine.Debug.DrawLine(targetPos.position, targetObj.transform.position, UnityEngine.Color.red);
                if (ro)
                {
                    // Sets an absolute rotation, targetPos's Euler angles plus (roX, roY, roZ),
                    // replacing the object's previous rotation.
                    targetObj.transform.rotation = Quaternion.Euler(targetPos.rotation.eulerAngles + new Vector3(roX, roY, roZ));
                }
            }
            Exit();
        }
    }
}
