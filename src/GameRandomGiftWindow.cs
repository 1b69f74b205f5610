/*
 * Plays a gift animation, pays coins when its animation event calls SendGiftOnAniEnd, and closes
 * three scaled seconds later. Process is the coroutine that runs this sequence.
 */
using System.Collections;
using GameD;

public class GameRandomGiftWindow : GameWindowBase<GameRandomGiftWindow>
{
    public UnityEngine.Animator ani2;
    public GiftInfo select;
    public UnityEngine.Transform effectBeginPos;
    private bool aniProcessing = false;

    protected override bool MainGroupManaged => true;
    public override void Show(WindowAniType? effectAni = null)
    {
        base.Show(effectAni);
        ani2.Play("Process");
        aniProcessing = true;
    }

    public void SendGiftOnAniEnd()
    {
        var sd = SingleMono<GameManager>.Instance.saveData;
        // The reward is the rolled GiftInfo multiplier (3–10) times moneyCurCurLevel, e.g. 4 × 250
        // = 1000 coins, shown by a 50-coin fly effect; clearing aniProcessing then lets Process
        // continue.
        var coin = (ulong)select.gift * SingleMono<GameManager>.Instance.moneyCurCurLevel;
        sd.MoneyAddWithEffect(coin, 
            GameD.SaveData.MoneyEffect.FlyMoney, 
            new GameD.SaveData.MoneyChangePara() { beginPos = effectBeginPos.position , beginPosIsScreenPos = false, effectCount = 50});
        TJGsa.Bonus(new TJGsa.Param()
        {
            source = 6,
            coin = (float)coin,
        });
        aniProcessing = false;
    }

    public IEnumerator Process()
    {
        Show();
        while (aniProcessing)
            yield return null;
        yield return new UnityEngine.WaitForSeconds(3.0f);
        Close();
    }
}
