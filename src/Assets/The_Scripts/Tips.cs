/*
 * Text that shows a success tip or a failure tip each time it is enabled, depending on whether the
 * level was won. Both lists are shuffled once in Awake, then stepped through in order, wrapping
 * around with modulo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Tips : MonoBehaviour
{
    public List<string> success;
    public List<string> fail;
    int indexSuccess;
    int indexFail;
    Text text;

    void Awake()
    {
        text = GetComponent<Text>();
        // Each item gets a random key from 0 to 1999; OrderBy is stable, so items with equal keys
        // keep their relative order.
        success = success.OrderBy(q => Random.Range(0, 2000)).ToList();
        fail = fail.OrderBy(q => Random.Range(0, 2000)).ToList();
    }

    void OnEnable()
    {
        if (SingleMono<GameManager>.Instance.gameFin.Value)
        {
            text.text = success[indexSuccess++ % success.Count];
            return;
        }
        text.text = fail[indexFail++ % fail.Count];
    }
}
