using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace People
{
    public class PeopleGameObjectProcess : PeopleGameObject
    {
        public float ProcessTime = 0;
        public bool randomOrder = true;
        public override void Enter()
        {
            StartCoroutine(Process());
        }

        IEnumerator Process()
        {
            if (randomOrder)
            {
                targets.Sort((a, b) =>
                {
                    return Random.Range(-1, 2);
                });
            }
            float wait = ProcessTime / targets.Count;
            foreach (var target in targets)
            {
                target.SetActive(enableState);
                yield return new WaitForSeconds(wait);
            }
            Exit();
        }
    }
}
