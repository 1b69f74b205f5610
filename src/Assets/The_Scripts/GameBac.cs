/*
 * Background that picks its sprite from the player's current level and can shake. Each block of
 * five levels shares one sprite, and the choice wraps around the backImg array.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameBac : SingleMono<GameBac>
{
    public override SingleMode singleMode => SingleMode.Replace_Old2New;
    Animator ani;
    Image img;
    [ArrayEx]
    public Sprite[] backImg;
    // Start is called before the first frame update
    void Start()
    {
        ani = GetComponent<Animator>();
        img = GetComponent<Image>();
        OnGameMenu();
    }

    public void Shock()
    {
        GameConfig config = SingletonConfigInResource<GameConfig>.Instance;
        // Shake settings come from GameConfig, and the completion callback puts the local position
        // back at zero so the shake leaves no offset.
        transform.DOShakePosition(config.Shock_during, config.Shock_strengthBac, config.Shock_force)
            .OnComplete(() => transform.localPosition = Vector3.zero);
    }

    public void OnGameMenu()
    {

        // Levels are 1-based, so levels 1–5 give index 0 and levels 6–10 give 1; with three
        // sprites, level 16 gives 15 / 5 = 3, and 3 % 3 = 0.
        int index = (SingleMono<GameManager>.Instance.saveData.curLevel - 1) / 5;
        index %= backImg.Length;
        img.sprite = backImg[index];

    }
}
