using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While enabled, spawns active clones of the hidden bullet template at firePoint under its parent
/// every fireDelta real seconds. Each enable stops the old loop before starting a new one, so only
/// one spawner runs. Unscaled waits keep it firing while the time scale is lowered.
/// </summary>
public class Player_ani : MonoBehaviour
{
    public GameObject bullet;
    public Transform firePoint;
    public float fireDelta;

    void Start()
    {
        bullet.SetActive(false);
    }
    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(Process());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Process()
    {
        while (true)
        {
            var go = Instantiate(bullet, transform.parent);
            go.transform.localScale = Vector3.one;
            go.transform.position = firePoint.position;
            go.SetActive(true);
            yield return new WaitForSecondsRealtime(fireDelta);
        }
    }
}
