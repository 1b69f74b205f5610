/*
 * Menu toggle for a secondary weapon that stays locked until the current level passes LockLevel.
 * Clicking a locked item shows the unlock message, and otherwise flips the toggle; turning the
 * toggle on selects weaponName in the menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMenuSecondWeaponItem : MonoBehaviour, IPointerClickHandler
{
    public string weaponName;
    public SecondWeaponBase secondWeaponPrefab;
    public Image lockMask;
    public int LockLevel;

    Toggle toggle;
    private void OnEnable()
    {
        // Locked while curLevel <= LockLevel, so a LockLevel of 5 unlocks at curLevel 6; the check
        // is rerun each time the item is enabled.
        lockMask.enabled = SingleMono<GameManager>.Instance.saveData.curLevel<=LockLevel;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (lockMask.enabled)
        {
            SingleMono<ShowInfo>.Instance.Show($"通过第{LockLevel}关后解锁");
            return;
        }
        toggle.isOn = !toggle.isOn;
    }

    void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener((bool b) => { if (b) SingleMono<GameMenuWindow>.Instance.SelectSecondWeapon(weaponName); });
    }
}
