/*
 * Grants in-app purchases and runs two countdowns whose start times are kept in PlayerPrefs.
 * AwardProduct maps a product id to its reward, updating persisted ownership flags, the coin and
 * hint totals held by Game, pencil unlocks and sketchbook unlocks. The Fpp offer runs on a 48-hour
 * window that restarts when it lapses, and the coin boost lasts RemoteSync.CoinBoostDurationHrs
 * from its start. Awake caches both start times so Update can compute the remaining time each
 * frame without parsing strings.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Linq;

namespace DWTD4
{
    /// <summary>
    /// A Purchaser component must sit on the same GameObject; Unity adds one when Store is attached
    /// in the editor.
    /// </summary>
    [RequireComponent(typeof(Purchaser))]
    public class Store : MonoBehaviour
    {
        public static Store Inst { get; private set; }

        /// <summary>
        /// Product ids matched by AwardProduct; the counted hint and coin ids also serve as keys
        /// into QtyLookup.
        /// </summary>
        public const string FppStarterPackCode = "dw4fpp";
        public const string NoAdsCode = "dw4noads";
        public const string SketchbookUnlockCode = "dw4sketchbookunlock";
        public const string SmallHintPackCode = "hintpack_x3";
        public const string MediumHintPackCode = "hintpack_x10";
        public const string LargeHintPackCode = "hintpack_x15";
        public const string InfiniteHintpackCode = "hints_unlimited";
        public const string SmallCoinPackCode = "dw4coins1";
        public const string MediumCoinPackCode = "dw4coins2";
        public const string LargeCoinPackCode = "dw4coins3";
        public const string HugeCoinPackCode = "dw4coins4";
        public const string MassiveCoinPackCode = "dw4coins5";
        public const string MegaCoinPackCode = "dw4coins6";

        public LocIDs[] fppPencilCodes;
        public int fppCoins;
        public int fppHints;
        /// <summary>
        /// Copies of the persisted start times read every frame; the property setters keep them in
        /// step with PlayerPrefs.
        /// </summary>
        private DateTime cachedFppStartTime;
        private DateTime cachedCoinBoostStartTime;

        public static bool NoAdsBought
        {
            get
            {
                return PlayerPrefs.GetInt("NoAdsBought", 0) == 1;
            }
            private set
            {
                PlayerPrefs.SetInt("NoAdsBought", value ? 1 : 0);
                // The switch receives the negated value, so buying no-ads turns the no-ads
                // button's switch off.
                UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.NoAdsButton, !value);
            }
        }
        public static bool UnlimitedHintsBought
        {
            get
            {
                return PlayerPrefs.GetInt("UnlimitedHintsBought", 0) == 1;
            }
            private set
            {
                PlayerPrefs.SetInt("UnlimitedHintsBought", value ? 1 : 0);
                UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.UnlimitedHints, value);
            }
        }
        public static bool FppBought
        {
            get
            {
                return PlayerPrefs.GetInt("FppBought", 0) == 1;
            }
            private set
            {
                PlayerPrefs.SetInt("FppBought", value ? 1 : 0);
                UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.FppButton, !value);
            }
        }
        public static bool FppTimerStarted {
            // Defaults to true when the key is missing, so on a first run Start restarts the
            // window only because the cached start, default(DateTime), is already more than 48
            // hours past.
            get => PlayerPrefs.GetInt("FppTimerStarted", 1) == 1;
            set
            {
                PlayerPrefs.SetInt("FppTimerStarted", value ? 1 : 0);
            }
        }

        public DateTime FppStartTime {
            get
            {
                string fppStartTime = PlayerPrefs.GetString("FppStartTime", null);
                // A missing or empty value yields default(DateTime), which makes any countdown
                // from it already expired.
                if (!string.IsNullOrEmpty(fppStartTime))
                {
                    return DateTime.Parse(fppStartTime);
                }
                else
                    return default;
            }
            set
            {
                PlayerPrefs.SetString("FppStartTime", value.ToString());
                cachedFppStartTime = value;
            }
        }

        public DateTime CoinBoostStartTime
        {
            get
            {
                string coinBoostStartTime = PlayerPrefs.GetString("CoinBoostStartTime", null);
                if (!string.IsNullOrEmpty(coinBoostStartTime))
                {
                    return DateTime.Parse(coinBoostStartTime);
                }
                else
                    return default;
            }
            set
            {
                PlayerPrefs.SetString("CoinBoostStartTime", value.ToString());
                cachedCoinBoostStartTime = value;
            }
        }

        public bool CoinBoostActive
        {
            get
            {
                // Active while the start plus the remotely set duration is still ahead; an unset
                // start is default(DateTime), so a never-started boost reads inactive.
                return cachedCoinBoostStartTime.AddHours(RemoteSync.CoinBoostDurationHrs) > DateTime.Now;
            }
        }

        /// <summary>
        /// Reward amounts keyed by product id; the indexer in AwardProduct throws
        /// KeyNotFoundException for a counted hint or coin id with no entry.
        /// </summary>
        public static Dictionary<string, int> QtyLookup { get; private set; } = new Dictionary<string, int>();

        private void Awake()
        {
            Inst = this;
            UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.UnlimitedHints, UnlimitedHintsBought);
            cachedFppStartTime = FppStartTime;
            cachedCoinBoostStartTime = CoinBoostStartTime;
        }

        // Start is called before the first frame update
        void Start()
        {
            RemoteSettings.Updated += OnRemoteSettingsUpdated;
            // Restarts the Fpp window when the timer flag is off or its 48 hours have run out,
            // e.g. a start 50 hours ago leaves minus 2 hours.
            if (!FppTimerStarted || (cachedFppStartTime + TimeSpan.FromHours(48) - DateTime.Now).TotalSeconds <= 0)
            {
                FppStartTime = DateTime.Now;
                FppTimerStarted = true;
            }
        }

        private void OnDestroy()
        {
            RemoteSettings.Updated -= OnRemoteSettingsUpdated;
        }

        void OnRemoteSettingsUpdated()
        {
            UpdateButtons();
        }

        // Update is called once per frame
        void Update()
        {
            if (!FppBought)
            {
                // While unbought, an expired window restarts from now, so the offer repeats every
                // 48 hours; otherwise the remaining time is shown.
                var fppTimer = cachedFppStartTime + TimeSpan.FromHours(48) - DateTime.Now;
                if (fppTimer.TotalSeconds < 0)
                {
                    FppStartTime = DateTime.Now;
                }
                else
                {
                    UiHookup<TimeField.DataField, Text, TimeSpan>.UpdateUiElement(TimeField.DataField.FppTimer, fppTimer);
                }
            }

            // The boost switch and its countdown refresh every frame from the cached start time.
            UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.CoinBoostActive, CoinBoostActive);
            if(CoinBoostActive)
            {
                UiHookup<TimeField.DataField, Text, TimeSpan>.UpdateUiElement(TimeField.DataField.CoinBoostTimer, cachedCoinBoostStartTime + TimeSpan.FromHours(RemoteSync.CoinBoostDurationHrs) - DateTime.Now);
            }
        }

        void UpdateFppTimer()
        {
        }

        public void CheckFppResurface()
        {
        }

        public void AwardProduct(string id)
        {
            // The Fpp bundle sets both ownership flags, adds its coins and hints, unlocks each
            // listed pencil (each id must be in PencilLookup) and manually unlocks every book from
            // index 1 not already unlocked, since book 0 always is.
            if (id == FppStarterPackCode)
            {
                FppBought = true;
                NoAdsBought = true;
                Game.TotalCoins += fppCoins;
                Game.HintsAvailable += fppHints;
                for (int i = 0; i < fppPencilCodes.Length; i++)
                {
                    Game.PencilLookup[fppPencilCodes[i]].Unlocked = true;
                    AnalyticsManager.SendGameAnalyticEvent($"PencilUnlock:{fppPencilCodes[i]}");
                }
                for (int i = 1; i < Game.Inst.sketchbookDefinitions.Length; i++)
                {
                    if (!Game.Inst.GetSketchbookUnlocked(i))
                    {
                        Game.Inst.ManuallyUnlockSketchbook(i);
                    }
                }
            }
            else if(id == NoAdsCode)
            {
                NoAdsBought = true;
            }
            else if (id == InfiniteHintpackCode || id == "dw4hintsunlimited")
            {
                UnlimitedHintsBought = true;
            }
            else if (id.Contains("hint"))
            {
                Game.HintsAvailable += QtyLookup[id];
            }
            else if (id.Contains("coins"))
            {
                Game.TotalCoins += QtyLookup[id];
            }
            else if (id.Contains(SketchbookUnlockCode))
            {
                Game.Inst.ManuallyUnlockCurrentSketchbook();
                PNL_SketchbookSelect.Inst.Refresh();
            }
            else if (Enum.TryParse(id, out LocIDs pencilId) && Game.PencilLookup.ContainsKey(pencilId))
            {
                Game.PencilLookup[pencilId].Unlocked = Pencil.AtLeastOneBought = true;
            }

            StartCoroutine(EdUtils.NextFrame(() => UpdateButtons()));
        }

        private Dictionary<string, bool> remoteBundlesEnabled = new Dictionary<string, bool>();

        public void UpdateButtons()
        {
        }

        private void OnEnable()
        {
            UpdateButtons();
        }
    }
}
