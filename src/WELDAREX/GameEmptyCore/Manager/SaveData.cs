/*
 * Player settings and progress, stored as one JSON string in PlayerPrefs under the key SaveData.
 * Setting voice or shake sends an analytics event, saves at once and raises a change event. The
 * money, second money and energy setters and the AddWithEffect methods only update the value and
 * raise a change event, leaving saving to a later Save call. Load overwrites the fields in place
 * from the stored JSON.
 */
using System.Collections.Generic;
using UnityEngine;
namespace GameD
{
    [System.Serializable]
    public class SaveData
    {
        /// <summary>
        /// JsonUtility writes fields only, so the private backing fields carry SerializeField while
        /// the properties themselves are not stored.
        /// </summary>
        [SerializeField]
        bool voiceOn;
        [SerializeField]
        bool shakeOn;
        [SerializeField]
        float money;
        [SerializeField]
        float money2;
        public List<string> secretCodeUsed;

        public bool VoiceOn
        {
            get => voiceOn; set
            {
                voiceOn = value;
                TJGsa.Event(new TJGsa.Param()
                {
                    id = "voice",
                    dic = { ["state"] = value ? "on" : "off" }
                });
                // Saving before the event means handlers run with the new value already persisted.
                Save();
                VoiceChange?.Invoke();
            }
        }
        public event System.Action VoiceChange = null;

        public bool ShakeOn
        {
            get => shakeOn; set
            {
                shakeOn = value;
                TJGsa.Event(new TJGsa.Param()
                {
                    id = "shake",
                    dic = { ["state"] = value ? "on" : "off" }
                });
                Save();
                ShockChange?.Invoke();
            }
        }
        public event System.Action ShockChange = null;

        public float Money
        {
            get => money; set
            {
                // The event gets the signed change rather than the new total. For example, money
                // 10 set to 25 reports 15, and set to 4 reports -6. It always reports
                // NoCommonEffect and does not save.
                var change = value - money;
                money = value;
                MoneyChange?.Invoke(change, MoneyEffect.NoCommonEffect, new());
            }
        }


        /// <param name="v">增加的量</param>
        public void MoneyAddWithEffect(ulong v, MoneyEffect effect = MoneyEffect.Default, MoneyChangePara paras = null)
        {
            // The ulong amount is converted to float, so very large amounts lose precision; the
            // event reports the amount added.
            money += v;
            MoneyChange?.Invoke(v, effect, paras != null ? paras : new());
        }

        public float Money2
        {
            get => money2; set
            {
                var change = value - money2;
                money2 = value;
                Money2Change?.Invoke(change, MoneyEffect.NoCommonEffect, new());
            }
        }

        /// <param name="v">增加的量</param>
        public void Money2AddWithEffect(ulong v, MoneyEffect effect = MoneyEffect.Default, MoneyChangePara paras = null)
        {
            money2 += v;
            Money2Change?.Invoke(v, effect, paras != null ? paras : new());
        }

        public bool marked;
        public event System.Action<float, MoneyEffect, MoneyChangePara> MoneyChange = null;
        public event System.Action<float, MoneyEffect, MoneyChangePara> Money2Change = null;
        /// <summary>
        /// A flags enum: values other than Default combine with |, so FlyMoney | ByItem is 6.
        /// </summary>
        [System.Flags]
        public enum MoneyEffect
        {
            /// <summary>
            /// 音效和飞金币
            /// </summary>
            Default = 0,

            /// <summary>
            /// 无音效无飞金币
            /// </summary>
            NoCommonEffect = 1,

            FlyMoney = 2,

            ByItem = 4,

            NormalMoveToRightBottom = 8,
        }

        public class MoneyChangePara
        {
            /// <summary>
            /// 不设置就是中心位置
            /// </summary>
            public Vector3? beginPos;
            public bool beginPosIsScreenPos;
            public int effectCount = 1;
        }

        public bool newPlayerHelpFin;

        [SerializeField]
        float energy;

        public float Energy
        {
            get => energy; set
            {
                //上限
                if (value > energy)
                {
                    // Only increases are capped. For example, with MaxEnergy 100 and energy 90,
                    // setting 120 stores 100 and reports +10. If energy is already above the cap,
                    // an increase is ignored with no event, while a decrease is always applied.
                    if (energy > SingletonConfigInResource<GameConfig>.Instance.MaxEnergy)
                        return;
                    else if (value > SingletonConfigInResource<GameConfig>.Instance.MaxEnergy)
                        value = SingletonConfigInResource<GameConfig>.Instance.MaxEnergy;
                }
                float change = value - energy;
                energy = value;
                EnergyChange?.Invoke(change, MoneyEffect.NoCommonEffect, new());
            }
        }
        /// <param name="v">增加的量</param>
        public void EnergyAddWithEffect(ulong v, MoneyEffect effect = MoneyEffect.Default, MoneyChangePara paras = null)
        {
            // Adds without the MaxEnergy cap that the Energy setter applies, so energy can go
            // above it this way.
            energy += v;
            EnergyChange?.Invoke(v, effect, paras != null ? paras : new());
        }

        public bool newPlayerHelpFin2;
        public bool newPlayerHelpFin3;

        public enum MissionState
        {
            Fin,
            WaitReceive,
            NotFin
        }

        public string lastLoginTime;
        public int ContiueLoginDay;
        public string lastOnlineTime;
        public string missionState;
        public event System.Action<float, MoneyEffect, MoneyChangePara> EnergyChange = null;

        public void Save()
        {
            // Invariant culture keeps the stored timestamp format the same under every device
            // locale.
            lastOnlineTime = System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
            PlayerPrefs.SetString("SaveData", JsonUtility.ToJson(this));
            PlayerPrefs.Save();
        }

        public void Load()
        {
            // Only fields present in the JSON are overwritten, and event subscribers stay
            // attached.
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("SaveData"), this);
        }
    }
}
