/*
 * Base for a singleton game manager whose subclass supplies the SaveData. Awake loads the save
 * only when PlayerPrefs holds one, then parses the last online time. Start compares calendar dates
 * with the last login, updates the run of consecutive login days and saves, then raises
 * LoginTriggered with the day difference.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace GameD
{
    public abstract class GameManagerBase<T> : SingleMono<T> where T : GameManagerBase<T>
    {
        public enum RunMode
        {
            Development,
            Release,
        }

        public RunMode runMode = RunMode.Release;

        public Camera camUI;

        public bool MarkOn = true;
        public bool gamePayOn = true;
        public bool AdsButtonOn = true;

        protected abstract SaveData SaveData { get; }

        protected DateTime? lastOnlineTime;

        public event Action<int> LoginTriggered;

        public override SingleMode singleMode => SingleMode.Delete;

        protected override bool Awake()
        {
            if (!base.Awake())
                return false;
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SaveData")))
                SaveData.Load();
            // lastOnlineTime stays null when the stored text is empty or unreadable.
            if (DateTime.TryParse(SaveData.lastOnlineTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t))
                lastOnlineTime = t;
            return true;
        }

        public new virtual void Start()
        {
            base.Start();
            var sd = SaveData;
            // Whole calendar days, not hours: 23:59 one day and 00:01 the next give 1; an empty or
            // unreadable stored time also counts as 1.
            var change = DateTime.TryParse(sd.lastLoginTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var last) ? (DateTime.Today - last.Date).Days : 1;
            if (change != 0)
            {
                // Exactly one day extends the run; any other non-zero difference, a negative one
                // included, restarts it at 1.
                sd.ContiueLoginDay = change == 1 ? sd.ContiueLoginDay + 1 : 1;
                sd.lastLoginTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                sd.Save();
            }
            // Raised on every Start, with 0 when the player already logged in today.
            LoginTriggered?.Invoke(change);
        }

        public void NativeShock(float time)
        {
            if (SaveData.ShakeOn)
                Debug.Log($"震动 {time}s");
        }
    }
}
