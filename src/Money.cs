/*
 * Shows one currency counter, chosen by moneyType, and animates its changes. Awake subscribes
 * SaveData_MoneyChange to the matching change event, and FreshMoneyText reads the current value
 * from GameManager. When a change carries FlyMoney, FlyMoneyProcess spawns coins that fly out from
 * a start point and then into effectPosB. Each coin steps the displayed number on arrival, and the
 * last coin refreshes it to the live value. The effects list tracks coins in flight so OnDisable
 * can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameD;
using UnityEngine;
using UnityEngine.UI;

public class Money : MoneyBase
{
    public enum MoneyType
    {
        Money,
        LevelGotMoney,
        Money2,
        Energy
    }

    [SerializeField] public MoneyType moneyType;
    RectTransform rt;

    [Header("Energy")] [SerializeField] public Image processImg;

    /// <summary>
    /// Spawn pacing: a pause of effectDelta seconds after coins 0, 2, 4 and so on, per
    /// effectDeltaEvery.
    /// </summary>
    float effectDelta = 0.02f;
    int effectDeltaEvery = 2;

    /// <summary>
    /// World-space box between LD and RU, used for random coin start points when none is given.
    /// </summary>
    Vector2 xRange, yRange;

    public Transform LD, RU;
    public GameObject moneyEffect;

    public Transform effectPosB;
    public AnimationCurve FlyOut, FlyInto;
    public float FlyOutDuring, FlyIntoDuring, FlyFinWait;
    public Transform FlyOutRangeA, FlyOutRangeB;
    /// <summary>
    /// Minimum and maximum fly-out distance, taken as the distances from this counter to
    /// FlyOutRangeA and FlyOutRangeB.
    /// </summary>
    Vector2 FlyOutRange;
    public float during = 0.5f;

    List<GameObject> effects = new List<GameObject>(50);

    public override void Awake()
    {
        // Money uses the base subscription; the other types pick their own event, with Energy as
        // the fallback for any remaining value.
        if (moneyType == MoneyType.Money)
        {
            base.Awake();
        }
        else if (moneyType == MoneyType.LevelGotMoney)
        {
            SingleMono<GameManager>.Instance.levelMoneyChange += SaveData_MoneyChange;
        }
        else if (moneyType == MoneyType.Money2)
        {
            SingleMono<GameManager>.Instance.saveData.Money2Change += SaveData_MoneyChange;
        }
        else
        {
            SingleMono<GameManager>.Instance.saveData.EnergyChange += SaveData_MoneyChange;
        }
    }

    public override void Start()
    {
        base.Start();

        rt = GetComponent<RectTransform>();
        xRange = new Vector2(LD.position.x, RU.position.x);
        yRange = new Vector2(LD.position.y, RU.position.y);

        FlyOutRange.x = Vector2.Distance(transform.position, FlyOutRangeA.position);
        FlyOutRange.y = Vector2.Distance(transform.position, FlyOutRangeB.position);
    }

    public override void OnEnable()
    {
        FreshMoneyText();
    }

    private void OnDisable()
    {
        foreach (var item in effects)
        {
            Destroy(item);
        }

        effects.Clear();
    }

    [ContextMenu("Test")]
    public void Test()
    {
        StartCoroutine(FlyMoneyProcess(new GameD.SaveData.MoneyChangePara()
        {
            effectCount = 1
        }, 1));
    }

    public override void SaveData_MoneyChange(float change, SaveData.MoneyEffect useEffect,
        SaveData.MoneyChangePara paras)
    {
        // An inactive counter ignores the change; OnEnable refreshes the text when it is shown
        // again.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // With the fly effect, the text update is left to the arriving coins; otherwise the text
        // refreshes at once.
        if ((useEffect & SaveData.MoneyEffect.FlyMoney) == SaveData.MoneyEffect.FlyMoney)
        {
            StartCoroutine(FlyMoneyProcess(paras, change));
        }
        else
        {
            if ((useEffect & SaveData.MoneyEffect.NoCommonEffect) == SaveData.MoneyEffect.NoCommonEffect)
            {
                CommonEffect();
            }

            FreshMoneyText();
        }

        if (moneyType == MoneyType.Money)
        {
            var cf = SingletonConfigInResource<GameConfig>.Instance;
            SingleMono<GameManager>.Instance.PlayAudioClipOneShot(cf.Voice_coinRewardClip,
                cf.Voice_coinReward);
        }
    }

    void FreshMoneyText()
    {
        if (moneyType == MoneyType.LevelGotMoney)
        {
            moneyText.text = NumberT.NumberToShort(SingleMono<GameManager>.Instance.moneyCurCurLevel);
        }
        else if (moneyType == MoneyType.Money)
        {
            moneyText.text = NumberT.NumberToShort(SingleMono<GameManager>.Instance.saveData.Money);
        }
        else if (moneyType == MoneyType.Money2)
        {
            moneyText.text = NumberT.NumberToShort(SingleMono<GameManager>.Instance.saveData.Money2);
        }
        else
        {
            var saveData = SingleMono<GameManager>.Instance.saveData;
            // Fill is current energy over MaxEnergy, so 30 of 100 gives 0.3; the text shows energy
            // truncated to an integer.
            processImg.fillAmount = saveData.Energy / SingletonConfigInResource<GameConfig>.Instance.MaxEnergy;
            moneyText.text = ((int)saveData.Energy).ToString();
        }
    }

    IEnumerator FlyMoneyProcess(GameD.SaveData.MoneyChangePara paras, float change)
    {
        float newValue;
        if (moneyType == MoneyType.LevelGotMoney)
        {
            newValue = SingleMono<GameManager>.Instance.moneyCurCurLevel;
        }
        else if (moneyType == MoneyType.Money)
        {
            newValue = SingleMono<GameManager>.Instance.saveData.Money;
        }
        else if (moneyType == MoneyType.Money2)
        {
            newValue = SingleMono<GameManager>.Instance.saveData.Money2;
        }
        else
        {
            newValue = SingleMono<GameManager>.Instance.saveData.Energy;
        }

        // The stored value already includes the change, so subtracting it recovers the starting
        // value: new 500 with change 120 gives 380.
        var oldValue = newValue - change;
        if (paras.effectCount <= 0)
        {
            paras.effectCount = 1;
        }

        // Each coin advances the shown number by an equal share of at least 1; a change of 120
        // over 4 coins gives 30.
        var addEvery = change / paras.effectCount;
        if (addEvery < 1)
        {
            addEvery = 1;
        }

        for (var i = 0; i < paras.effectCount; i++)
        {
            // Uses the given start point, or else a random point in the LD–RU box at this
            // counter's depth.
            var pos = paras.beginPos ?? new Vector3(UnityEngine.Random.Range(xRange.x, xRange.y),
                UnityEngine.Random.Range(yRange.x, yRange.y), transform.position.z);
            if (paras.beginPosIsScreenPos)
            {
                // Converts a screen point to a world point on this RectTransform's plane, using
                // the UI camera.
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, pos, SingleMono<GameManager>.Instance.camUI,
                    out pos);
            }

            var newInsG = Instantiate(moneyEffect, transform);
            newInsG.transform.localScale = Vector3.one;
            newInsG.transform.position = pos;
            newInsG.SetActive(true);
            effects.Add(newInsG);
            // Coin i shows old + step × i, so with old 380 and step 30, coins 0 to 2 show 380, 410
            // and 440. The last coin gets null and refreshes to the live value instead.
            float? rValue = i + 1 == paras.effectCount ? newValue : oldValue + addEvery * i;
            if (i == paras.effectCount - 1)
            {
                rValue = null;
            }

            StartCoroutine(FlyOutProcess(newInsG, rValue));
            if (i % effectDeltaEvery == 0)
            {
                yield return new WaitForSeconds(effectDelta);
            }
        }
    }

    IEnumerator FlyOutProcess(GameObject ins, float? rValue)
    {
        // Random direction whose vertical part ranges from -1 to 0.5 before normalising, pushed a
        // random distance within FlyOutRange.
        var rangeX = UnityEngine.Random.Range(-1f, 1f);
        var rangeY = UnityEngine.Random.Range(-1f, 0.5f);
        Vector3 dir = new Vector3(rangeX, rangeY, 0);
        dir = dir.normalized;
        var target = ins.transform.position + dir * UnityEngine.Random.Range(FlyOutRange.x, FlyOutRange.y);
        var beginPos = ins.transform.position;
        float t = 0;
        while (t < FlyOutDuring)
        {
            yield return null;
            t += Time.deltaTime;
            // The lerp factor is the elapsed fraction times the curve's value at that fraction. A
            // curve held at 1 gives linear motion ending at the target.
            ins.transform.position = Vector3.Lerp(beginPos, target,
                t * FlyOut.Evaluate(t / FlyOutDuring) / FlyOutDuring);
        }

        StartCoroutine(FlyIntoProcess(ins, rValue));
    }

    IEnumerator FlyIntoProcess(GameObject ins, float? rValue)
    {
        var beginPos = ins.transform.position;
        var target = effectPosB.position;
        float t = 0;
        while (t < FlyIntoDuring)
        {
            yield return null;
            t += Time.deltaTime;
            ins.transform.position = Vector3.Lerp(beginPos, target,
                t * FlyInto.Evaluate(t / FlyIntoDuring) / FlyIntoDuring);
        }

        {
            // Snaps to the target in case the last frame stopped short, then stops the coin's
            // particles.
            ins.transform.position = target;
            ins.GetComponentInChildren<ParticleSystem>()?.Stop();
        }

        if (rValue.HasValue)
        {
            moneyText.text = NumberT.NumberToShort(rValue.Value);
        }
        else
        {
            FreshMoneyText();
        }

        // The coin stays FlyFinWait seconds before it leaves the list and is destroyed.
        yield return new WaitForSeconds(FlyFinWait);

        effects.Remove(ins);
        Destroy(ins);
        CommonEffect();
        if (moneyType == MoneyType.LevelGotMoney)
        {
            var cf = SingletonConfigInResource<GameConfig>.Instance;
            SingleMono<GameManager>.Instance.PlayAudioClipOneShot(cf.Voice_coinCollectClip,
                cf.Voice_coinCollect);
        }
    }
}
