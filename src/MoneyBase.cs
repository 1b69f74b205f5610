/*
 * Base for money displays. In Awake it subscribes the subclass handler to the save data's
 * MoneyChange. On enable it writes the current money into moneyText, and CommonEffect plays the
 * Animator's "Process" state.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MoneyBase : MonoBehaviour
{
    Animator ani;
    public Text moneyText;

    public virtual void Awake()
    {
        GameManager.Instance.saveData.MoneyChange += SaveData_MoneyChange;
    }

    public abstract void SaveData_MoneyChange(float change, GameD.SaveData.MoneyEffect useEffect, GameD.SaveData.MoneyChangePara paras);

    public virtual void Start()
    {
        // ani is assigned here, so CommonEffect needs Start to have run first.
        ani = GetComponent<Animator>();
    }
    public virtual void OnEnable()
    {
        moneyText.text = GameManager.Instance.saveData.Money.ToString();
    }
    public void CommonEffect() 
    {
        ani.Play("Process");
    }
}
