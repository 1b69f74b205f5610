/*
 * Rate-the-game prompt: Mark grants five of the second currency with a flying effect, opens the
 * rating flow, sets the saved marked flag and closes; Later only closes.
 */
using UnityEngine;

public class GameMarkWindow : GameWindowBase<GameMarkWindow>
{
    public Transform beginPos;

    public void Mark()
    {
        var save = SingleMono<GameManager>.Instance.saveData;
        save.Money2AddWithEffect(5, GameD.SaveData.MoneyEffect.FlyMoney,
        new GameD.SaveData.MoneyChangePara()
        {
            beginPos = beginPos.position,
            effectCount = 5
        });
        RateApp.RateGame();
        save.marked = true;
        Close();
    }

    public void Later()
    {
        Close();
    }
}
