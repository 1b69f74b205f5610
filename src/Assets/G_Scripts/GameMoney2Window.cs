/*
 * Exchange dialog that spends rubies chosen with a slider. It shows the amount spent and what it
 * yields, either money or energy, chosen by transMoneyElseEnergy. The two subclasses only add an
 * analytics event when shown.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class GameMoney2Window<T> : GameWindowBase<T> where T : GameMoney2Window<T>
{
    protected override bool MainGroupManaged => false;

    public Transform effectBeginPos;
    public bool transMoneyElseEnergy;
    public Slider slider;
    public Button yes;
    public Text textCost;
    public Text textCostSingle;
    public Text textGot;
    bool skinAutoBuy;
    void Start()
    {
        slider.onValueChanged.AddListener(OnValueChange);
        yes.onClick.AddListener(Yes);
    }
    public override void Show(WindowAniType? effectAni)
    {
        base.Show(effectAni);
        FreshInfo();
        // Setting the value raises onValueChanged if the value changes, which runs FreshInfo
        // again. The slider clamps the value to its range.
        slider.value = 5;
    }

    public void Add()
    {
        // The slider clamps the value, so going past its min or max has no effect.
        slider.value++;
    }
    public void Reduce()
    {
        slider.value--;
    }
    public void OnValueChange(float v)
    {
        FreshInfo();
    }
    void FreshInfo()
    {
        var price = (int)slider.value;
        textCost.text = $"使用{price}";
        textCostSingle.text = $"{price}";
        if (transMoneyElseEnergy)
        {
            // Money yield is price × 500 × coinValue for the current coin level, which is 1-based
            // and used as a 0-based index. For example, a price of 5 with a coinValue of 3 gives
            // 7500, shown in short form.
            textGot.text = "兑换" + NumberT.NumberToShort((ulong)price * 500ul * SingletonConfigInResource<GameConfig>.Instance.developDataSet[SingleMono<GameManager>.Instance.saveData.dLv_coinValue - 1].coinValue, "0.0");
        }
        else
        {
            // Energy yield is 5 per unit; a price of 5 shows 25.
            textGot.text = (5 * price).ToString();
        }
    }
}
public class GameMoney2WindowToEnergy : GameMoney2Window<GameMoney2WindowToEnergy>
{
    public override void Show(WindowAniType? effectAni)
    {
        base.Show(effectAni);
        TJGsa.Event("ToPhy");
    }
}
public class GameMoney2WindowToMoney : GameMoney2Window<GameMoney2WindowToMoney>
{
    public override void Show(WindowAniType? effectAni)
    {
        base.Show(effectAni);
        TJGsa.Event("ToGold");
    }
}
