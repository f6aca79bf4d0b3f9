/*
 * Holds the game's progression state as a scene singleton and runs the flow of each level. Stars,
 * coins, hints, the chosen pencil and sketchbook unlocks are read and written through PlayerPrefs
 * keys. Awake must run first: it recounts stars, jumps to the earliest unlocked level below three
 * stars, and builds the pencil lookup and sorted list that the pencil properties and Start rely
 * on. StartRound picks a level and calls SegmentTransition, which scores a finished segment and
 * opens the end-of-round screen, advances to the next level, or resets the current one behind a
 * fade. StartLevel then turns on physics and sets the player moving. Static members such as
 * LeadLeft, LevelStarted and PlayerInstance are shared with other components.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DWTD4
{
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; anything reading it before Awake runs sees null.
        /// </summary>
        public static Game Inst { get; private set; }
        /// <summary>
        /// Shared across levels: SpawnPlayer takes it from the pool once and afterwards only moves
        /// and restarts the same object.
        /// </summary>
        public static Player PlayerInstance { get; set; }

        public SketchbookDefinition[] sketchbookDefinitions;
        [SerializeField] Pencil[] pencils;

        public float deathSceneRestartDelay = .5f;

        public Color[] rarityColors;
        public Player playerPrefab;

        public float levelSpawnOffset;

        public float levelTransitionTime;
        public float countdownTime;

        public float undrawableFlashes = 3;
        public float undrawableFlashTime = 1;
        public Color undrawableFlashColor = Color.red;

        public enum StarSystem { Deaths, InkPerSegment }

        [Header("Stars")]
        public float leadMultiplierFor2Stars = 2;
        public float leadMultiplierFor3Stars = 3;

        [Header("Coins")]
        public int[] coinsPerStar = new int[] { 0, 50, 100, 200 };

        [Header("Hints")]
        public float hintPulseSpeed = 10;
        public float hintDrawSpeed = 2;
        public float hintReplayDelay = 1;

        [Header("Environments")]
        public CharacterArt[] characterArtAssignments;
        public Color[] backgroundColorAssignments;

        [Header("Fallbacks")]
        public Material spriteStencilMaterial;
        public Material defaultRopeMaterial;

        int currentSketchbookIndex;
        public int CurrentSketchbookIndex
        {
            get => currentSketchbookIndex;
            // Sums the level counts of every earlier sketchbook to get the overall index of this
            // book's first level; for books of 10 and 12 levels, index 2 gives a start level of
            // 22.
            set
            {
                currentSketchbookIndex = value;
                CurrentSketchbookStartLevel = 0;
                for (int i = 0; i < currentSketchbookIndex; i++)
                {
                    CurrentSketchbookStartLevel += sketchbookDefinitions[i].levelSegments.Count;
                }
            }
        }
        public int CurrentSketchbookStartLevel { get; private set; }
        public int CurrentLevelIndex { get; private set; }
        /// <summary>
        /// Position of the current level across all sketchbooks, sent as the progression name to
        /// analytics; start level 22 with level index 3 gives 25.
        /// </summary>
        public int OverallLevelIndex => CurrentSketchbookStartLevel + CurrentLevelIndex;
        public int NextSegmentIndex { get; private set; } = 0;
        public SketchbookDefinition CurrentSketchbook => sketchbookDefinitions[CurrentSketchbookIndex];
        public LevelSegment CurrentLevelSegmentPrefab => CurrentSketchbook.levelSegments[CurrentLevelIndex];
        public LevelSegment CurrentLevelSegment { get; private set; }
        public int CurrentStars => GetStarRating(CurrentSketchbookIndex, CurrentLevelIndex);
        public List<Pencil> Pencils { get; private set; }
        public static int TotalStars { get; set; } = 0;
        public static int TotalPossibleStars { get; set; } = 0;
        public static int UnlockedSketchbooks { get; private set; }
        public static bool LevelStarted { get; set; }
        static float leadLeft;
        public static float LeadLeft
        {
            get => leadLeft;
            // Each assignment pushes the remaining fraction to the HUD, so maxLead must already
            // hold the segment's budget; SegmentTransition's chained assignment stores maxLead
            // before LeadLeft.
            set
            {
                leadLeft = value;
                PNL_HUD.Inst.UpdateLeadDisplay(leadLeft / maxLead);
            }
        }
        static float maxLead;
        /// <summary>
        /// Lead consumed so far in the current segment: with maxLead 10 and 4 left it reports 6.
        /// </summary>
        public static float LeadUsed { get { return maxLead - leadLeft; } }
        /// <summary>
        /// Deaths in the current level; cleared when a round starts or a segment is completed, and
        /// compared with the player's hint prompt count on each restart.
        /// </summary>
        public static int levelDeaths = 0;

        public static DeathCutscene CurrentDeathScene { get; set; }

        /// <summary>
        /// Built in Awake with Dictionary.Add, which throws if two pencils share a nameId.
        /// </summary>
        public static Dictionary<LocIDs, Pencil> PencilLookup { get; private set; }

        (int, int) lowestScoredLevel;

        /// <summary>
        /// Throws KeyNotFoundException if the saved id has no pencil in PencilLookup.
        /// </summary>
        public Pencil CurrentPencilPrefab => PencilLookup[CurrentPencilId];
        public LocIDs CurrentPencilId
        {
            // A stored -1, which is also the default when the key is missing, falls back to the
            // grey pencil.
            get { int pencilId = PlayerPrefs.GetInt("CurrentPencilId", -1); return pencilId == -1 ? LocIDs.Grey_Pencil : (LocIDs)pencilId; }
            set
            {
                // Finds the id's position in the sorted list; if no pencil matches,
                // CurrentPencilIndex keeps its old value but the id is still saved.
                for (int i = 0; i < Pencils.Count; i++)
                {
                    if (Pencils[i].nameId == value)
                    {
                        CurrentPencilIndex = i;
                        break;
                    }
                }
                PlayerPrefs.SetInt("CurrentPencilId", (int)value);
            }
        }

        /// <summary>
        /// Index into the sorted Pencils list, not into the serialized pencils array.
        /// </summary>
        public int CurrentPencilIndex { get; private set; }

        /// <summary>
        /// Reads and writes go straight to PlayerPrefs and each write refreshes the bound UI text,
        /// so a += is one read followed by one write and refresh.
        /// </summary>
        public static int TotalCoins
        {
            get => PlayerPrefs.GetInt("TotalCoins", 0);
            set
            {
                PlayerPrefs.SetInt("TotalCoins", value);
                UiHookup<IntField.DataField, Text, int>.UpdateUiElement(IntField.DataField.TotalCoins, value);
            }
        }
        public static int HintsAvailable
        {
            get => PlayerPrefs.GetInt("HintsAvailable", 0);
            set
            {
                PlayerPrefs.SetInt("HintsAvailable", value);
                UiHookup<IntField.DataField, Text, int>.UpdateUiElement(IntField.DataField.HintsAvailable, value);
            }
        }

        public static int GetLevelsComplete(int _sketchbookIndex)
        {
            return PlayerPrefs.GetInt($"LevelsComplete_{_sketchbookIndex}", 0);
        }

        public static void SetLevelsComplete(int _sketchbookIndex, int _stars)
        {
            PlayerPrefs.SetInt($"LevelsComplete_{_sketchbookIndex}", _stars);
        }

        public int GetStarRating(int _sketchbookIndex, int _levelIndex)
        {
            return PlayerPrefs.GetInt($"StarRating_{_sketchbookIndex}_{_levelIndex}", 0);
        }

        /// <summary>
        /// Only a rating above the saved one is stored, so replays never lower a score; only then
        /// are the totals and lowest-scored level recomputed.
        /// </summary>
        public void SetStarRating(int _stars)
        {
            if (_stars > GetStarRating(CurrentSketchbookIndex, CurrentLevelIndex))
            {
                PlayerPrefs.SetInt($"StarRating_{CurrentSketchbookIndex}_{CurrentLevelIndex}", _stars);
                UpdateStarSystem();
            }
        }

        public bool CurrentSketchbookUnlocked { get => GetSketchbookUnlocked(CurrentSketchbookIndex); }
        /// <summary>
        /// A book is unlocked if it is the first one, if the static TotalStars has reached its
        /// starsRequired, or if a manual unlock flag was saved.
        /// </summary>
        public bool GetSketchbookUnlocked(int _sketchbookIndex)
        {
            return _sketchbookIndex == 0 || TotalStars >= sketchbookDefinitions[_sketchbookIndex].starsRequired || PlayerPrefs.GetInt($"SketchbookUnlocked_{_sketchbookIndex}", 0) == 1;
        }

        /// <summary>
        /// Sets only the flag read by GetSketchbookUnlocked; star totals and UI are not refreshed
        /// here.
        /// </summary>
        public void ManuallyUnlockSketchbook(int _sketchbookIndex)
        {
            PlayerPrefs.SetInt($"SketchbookUnlocked_{_sketchbookIndex}", 1);
        }

        public void ManuallyUnlockCurrentSketchbook()
        {
            ManuallyUnlockSketchbook(currentSketchbookIndex);
        }

        public bool GetSketchbookUnlockShown(int _sketchbookIndex)
        {
            return _sketchbookIndex == 0 || PlayerPrefs.GetInt($"SketchbookUnlockShown_{_sketchbookIndex}", 0) == 1;
        }

        /// <summary>
        /// Records the unlock as shown and sends one event per analytics channel, numbering books
        /// from 1, so index 2 reports sketchbook_3.
        /// </summary>
        public void SetSketchbookUnlockShown(int _sketchbookIndex)
        {
            PlayerPrefs.SetInt($"SketchbookUnlockShown_{_sketchbookIndex}", 1);
            AnalyticsManager.SendTenjinEvent($"sketchbook_{_sketchbookIndex + 1}");
            AnalyticsManager.SendFacebookEvent($"sketchbook_{_sketchbookIndex + 1}");
            AnalyticsManager.SendGameAnalyticEvent($"SketchbookUnlock:{_sketchbookIndex + 1}");
        }

        private void Awake()
        {
            Application.targetFrameRate = 60;
            Inst = this;
            // Must come before the tuple assignment, since it fills lowestScoredLevel; that
            // assignment goes through the CurrentSketchbookIndex setter, so the start level is
            // recomputed as well.
            UpdateStarSystem();
            (CurrentSketchbookIndex, CurrentLevelIndex) = lowestScoredLevel;
            PencilLookup = new Dictionary<LocIDs, Pencil>();
            for (int i = 0; i < pencils.Length; i++)
            {
                PencilLookup.Add(pencils[i].nameId, pencils[i]);
            }
            Pencils = new List<Pencil>(pencils);
            // Puts initially unlocked pencils first, then free ones (b is compared with a, so true
            // sorts before false), then ascending rarity, then ascending coin cost.
            Pencils.Sort((a, b) =>
            {
                int ret = b.initiallyUnlocked.CompareTo(a.initiallyUnlocked);
                if (ret == 0) ret = b.free.CompareTo(a.free);
                if (ret == 0) ret = a.rarity.CompareTo(b.rarity);
                if (ret == 0) ret = a.coinCost.CompareTo(b.coinCost);
                return ret;
            });
            // Finds the saved pencil's index in the sorted list and notes whether any pencil
            // outside the initial set is unlocked; pencils and Pencils have the same length.
            for (int i = 0; i < pencils.Length; i++)
            {
                if (Pencils[i].nameId == CurrentPencilId)
                {
                    CurrentPencilIndex = i;
                }

                if (Pencils[i].Unlocked && !Pencils[i].initiallyUnlocked)
                {
                    Pencil.AtLeastOneBought = true;
                }
            }
        }

        private void Start()
        {
            // CurrentPencilPrefab reads PencilLookup, so this relies on Awake having run.
            DrawingManager.Inst.SpawnPencil(CurrentPencilPrefab);
            UiHookup<IntField.DataField, Text, int>.UpdateUiElement(IntField.DataField.TotalCoins, TotalCoins);
            UiHookup<IntField.DataField, Text, int>.UpdateUiElement(IntField.DataField.HintsAvailable, HintsAvailable);
            UiHookup<TextField.DataField, Text, string>.UpdateUiElement(TextField.DataField.TotalStars, $"{TotalStars}/{TotalPossibleStars}");
        }

        private void UpdateStarSystem()
        {
            TotalStars = 0;
            TotalPossibleStars = 0;
            UnlockedSketchbooks = 0;
            // Starting at 3 makes only levels below a full score candidates; if every unlocked
            // level has three stars, lowestScoredLevel keeps its previous value, (0, 0) before any
            // run.
            int minStars = 3;
            for (int i = 0; i < sketchbookDefinitions.Length; i++)
            {
                sketchbookDefinitions[i].StarsEarned = 0;
                for (int j = 0; j < sketchbookDefinitions[i].levelSegments.Count; j++)
                {
                    int starsEarned = GetStarRating(i, j);
                    sketchbookDefinitions[i].StarsEarned += starsEarned;
                    TotalStars += starsEarned;
                    // The strict comparison keeps the earliest level with the lowest score;
                    // GetSketchbookUnlocked here sees TotalStars as counted so far in this loop,
                    // not the final total.
                    if (starsEarned < minStars && GetSketchbookUnlocked(i))
                    {
                        minStars = starsEarned;
                        lowestScoredLevel = (i, j);
                    }
                }
                // Compares the running total, so UnlockedSketchbooks ends as the last index whose
                // requirement the stars counted up to that book meet.
                if (TotalStars >= sketchbookDefinitions[i].starsRequired)
                {
                    UnlockedSketchbooks = i;
                }
                TotalPossibleStars += sketchbookDefinitions[i].levelSegments.Count * 3;
            }
            UiHookup<TextField.DataField, Text, string>.UpdateUiElement(TextField.DataField.TotalStars, $"{TotalStars}/{TotalPossibleStars}");
        }

        /// <summary>
        /// Expects CurrentLevelSegment to be null, as after RemoveCurrentLevel; with a segment
        /// still loaded, SegmentTransition(true) scores it and opens the end-of-round screen
        /// instead of loading the chosen level.
        /// </summary>
        public void StartRound(int _levelIndex)
        {
            CurrentLevelIndex = _levelIndex;
            NextSegmentIndex = 0;
            SegmentTransition(true);
            levelDeaths = 0;
            PNL_HUD.Inst.SetHintNotification(false);
        }

        void ResetAudio()
        {
            if (AudioController.IsPlaying("Obstacle_Bee_Moving_Lp"))
                AudioController.Stop("Obstacle_Bee_Moving_Lp");
        }

        /// <summary>
        /// With _progress and _eor false it resets the current segment; with _progress true and a
        /// segment loaded it scores it and returns; with _progress true and nothing loaded it loads
        /// CurrentLevelIndex; with both true it advances a level or, after the book's last level,
        /// returns to sketchbook select. _skipTransition keeps drawn lines.
        /// </summary>
        public void SegmentTransition(bool _progress, bool _skipTransition = false, bool _eor = false)
        {
            CurrentLevelSegment?.StopAllCoroutines();

            // Returns any death cutscene to the pool so none carries into the next attempt.
            if (CurrentDeathScene)
            {
                Pooling.Recycle(CurrentDeathScene);
                CurrentDeathScene = null;
            }

            // Drawing stays disabled for the whole transition; the second fade callback turns it
            // back on.
            LevelStarted = false;
            DrawingManager.Inst.FinishDrawing();
            DrawingManager.Inst.enabled = false;

            if (!PanelManager.Instance.IsScreenEnabled(PanelID.HUD))
            {
                PanelManager.Instance.EnableScreenInstant(PanelID.HUD);
            }


            PNL_HUD.Inst.BtnSetLocked(false);

            // reset level
            if (!_progress && !_eor)
            {
                CurrentLevelSegment?.SetPhysicsEnabled(false);
                AudioController.StopCategory("Looped_SFX");
                AudioController.StopCategory("SFX_BoulderAudio");
                AudioController.SetCategoryVolume("SFX_BoulderAudio", 0.01f);
            }
            else
            {
                // we complete the level by finishing all segments, so score stars and goto eor
                if (CurrentLevelSegment && !_eor)
                {
                    PanelManager.Instance.SwitchToScreen(PanelID.HUD, PanelID.EOR);
                    levelDeaths = 0;
                    int stars = CurrentLevelSegment.CurrentStarsAwarded;
                    // Computed before SetStarRating so the old best still applies: with the
                    // default table, going from 1 to 3 stars pays 200 - 50 = 150, and scoring no
                    // better pays 0 through Mathf.Max.
                    int coinsEarned = Mathf.Max(0, coinsPerStar[stars] - coinsPerStar[GetStarRating(CurrentSketchbookIndex, CurrentLevelIndex)]);
                    if (Store.Inst.CoinBoostActive)
                    {
                        // The boost adds the truncated product, so 150 coins with a multiplier of
                        // 0.5 become 225.
                        coinsEarned += (int)(coinsEarned * RemoteSync.CoinBoostDurationMultiplier);
                    }
                    SetStarRating(stars);
                    PNL_EOR.Inst.PrepareEor(stars, coinsEarned);
                    // Returns without fading; the next level is loaded by a call with both
                    // _progress and _eor set.
                    AnalyticsManager.SendProgressionEvent(GAProgressionStatus.Complete, OverallLevelIndex.ToString(), "", "", stars);
                    return;
                }
                // started level
                else if (CurrentLevelSegment)
                {
                    levelDeaths = 0;
                    CurrentLevelSegment.SetPhysicsEnabled(false);
                    AudioController.StopCategory("Looped_SFX");
                    AudioController.StopCategory("SFX_BoulderAudio");
                    AudioController.SetCategoryVolume("SFX_BoulderAudio", 0.01f);
                    AudioController.Stop(CurrentLevelSegment.audioAmbience);
                    AudioController.Stop(CurrentLevelSegment.audioMusic);
                    AudioController.Stop(CurrentLevelSegment.audioObstacleLoop);
                }
                else
                {
                    PNL_HUD.Inst.countdownText.text = "";
                }
            }

            var lastLevel = CurrentLevelSegment;

            lastLevel?.SetPhysicsEnabled(false);

            if (_progress && _eor)
            {
                // The pre-increment moves to the next level; equality with the count means the
                // book's last level was just finished.
                if (++CurrentLevelIndex == CurrentSketchbook.levelSegments.Count)
                {
                    RemoveCurrentLevel();
                    PanelManager.Instance.EnableScreen(PanelID.Nav);
                    PanelManager.Instance.EnableScreen(PanelID.Currency);
                    PNL_Currency.Inst.starDisplay.SetActive(true);
                    PanelManager.Instance.SwitchToScreen(PanelID.HUD, PanelID.SketchbookSelect);
                    // The index is clamped so finishing the last book checks that book's own
                    // unlock-shown flag instead of reading past the array.
                    PNL_SketchbookSelect.Inst.NextBook(GetSketchbookUnlockShown(Mathf.Min(CurrentSketchbookIndex + 1, sketchbookDefinitions.Length - 1)));
                    return;
                }
            }

            PNL_HUD.Inst.InitForLevel();

            Fader.Inst.StartFade(levelTransitionTime, () =>
            {
                AdManager.CheckForInterstitial();
                // new level
                if (_progress)
                {
                    // Progress always builds a fresh copy of the prefab at CurrentLevelIndex; the
                    // outgoing segment is destroyed further down once this one exists.
                    CurrentLevelSegment = Instantiate(CurrentLevelSegmentPrefab);
                }
                // reset level
                else
                {
                    // A reset with nothing loaded ends here, before any player is spawned.
                    if (!CurrentLevelSegment)
                        return;
                    CurrentLevelSegment.gameObject.SetActive(true);
                    CurrentLevelSegment.ResetRigidbodies();
                }


                SpawnPlayer();
                // Equality means the prompt appears only on the attempt whose death count matches
                // exactly, not on every later one.
                if (levelDeaths == PlayerInstance.hintPromptDeaths)
                {
                    PNL_HUD.Inst.HintPrompt();
                }

                if (_eor)
                    Player.ClearAllBlood();

                // Init returns the segment's lead budget; maxLead is assigned first so the
                // LeadLeft setter reports a full bar.
                LeadLeft = maxLead = CurrentLevelSegment.Init();
                MainCam.Inst.cam.backgroundColor = CurrentLevelSegment.BgColor;

                // DelayedRestart passes _skipTransition, so lines drawn before a death survive the
                // restart.
                if (!_skipTransition)
                    DrawingManager.Inst.DestroyLines();
                // remove old level
                if (lastLevel && _progress)
                {
                    // On a reset lastLevel is the current segment itself, so only progress clears
                    // blood and destroys the outgoing one.
                    Player.ClearAllBlood();
                    Destroy(lastLevel.gameObject);
                }

                ViewportBars.Inst.UpdateBarColors(CurrentLevelSegment.environment);
            }, () =>
            {
                // Covers the reset case where the first callback returned early with no segment.
                if (!CurrentLevelSegment)
                    return;
                PNL_HUD.Inst.countdownText.enabled = false;
                CurrentLevelSegment.FlashUndrawable();

                AnalyticsManager.SendProgressionEvent(GAProgressionStatus.Start, OverallLevelIndex.ToString());

                DrawingManager.Inst.enabled = true;

                if(CurrentLevelSegment.showTutorialHint)
                {
                    CurrentLevelSegment.SetHintsEnabled(true);
                }
            });
        }

        /// <summary>
        /// Switches a prepared segment from drawing to play; it assumes CurrentLevelSegment and
        /// PlayerInstance exist.
        /// </summary>
        public void StartLevel()
        {
            PNL_HUD.Inst.SetHintNotification(false);
            LevelStarted = true;
            PNL_HUD.Inst.countdownText.enabled = false;
            CurrentLevelSegment.SetPhysicsEnabled(true);
            CurrentLevelSegment.SetHintsEnabled(false);
            CurrentLevelSegment.StartTimers();
            // Unparenting keeps the player's motion independent of the segment's transform once
            // its rigidbody simulates.
            PlayerInstance.transform.SetParent(null);
            PlayerInstance.rb.simulated = true;
            PlayerInstance.rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            if (!CurrentLevelSegment.noDeathCountdown)
            {
                PlayerInstance.StartBlockedCheck();
            }
            if (!CurrentLevelSegment.staticLevel)
            {
                PlayerInstance.CurrentArt.Anim.Play("Walk", 0, 0f);
                AudioController.Play("Player_Move_Start");
            }
        }

        /// <summary>
        /// While physics is off the full budget is restored; during play only the given amount is
        /// refunded, so 3 added back to 5 left gives 8.
        /// </summary>
        internal void ResetLead(float leadUsed)
        {
            if (!CurrentLevelSegment.PhysicsEnabled)
            {
                LeadLeft = maxLead;
            }
            else
            {
                LeadLeft += leadUsed;
            }
            PNL_HUD.Inst.ResetLeadDisplay();
        }

        /// <summary>
        /// Reuses the existing player by moving it under the segment at the spawn offset, otherwise
        /// takes one from the pool at that spot; either way it restarts with the segment prefab.
        /// </summary>
        void SpawnPlayer()
        {
            if (PlayerInstance)
            {
                PlayerInstance.transform.parent = CurrentLevelSegment.transform;
                PlayerInstance.transform.position = CurrentLevelSegment.transform.position + CurrentLevelSegment.playerSpawnPos;
            }
            else
                PlayerInstance = Pooling.Spawn(playerPrefab.gameObject, CurrentLevelSegment.transform, CurrentLevelSegment.transform.position + CurrentLevelSegment.playerSpawnPos, Quaternion.identity) as Player;
            PlayerInstance.Restart(CurrentLevelSegmentPrefab);
        }

        /// <summary>
        /// Afterwards CurrentLevelSegment is null, which the next SegmentTransition(true) treats as
        /// a fresh load.
        /// </summary>
        public void RemoveCurrentLevel()
        {
            DrawingManager.Inst?.DestroyLines();
            Player.ClearAllBlood();
            if (CurrentLevelSegment)
                Destroy(CurrentLevelSegment.gameObject);
            CurrentLevelSegment = null;
        }

        public void DelayedRestart(float _delay)
        {
            // The fixed death-scene delay is added, so a delay of 1 restarts after 1.5 seconds
            // with the default 0.5; the restart is a reset that keeps lines.
            StartCoroutine(EdUtils.Delay(_delay + deathSceneRestartDelay, () =>
            {
                SegmentTransition(false, true);
            }));
        }

        private void Update()
        {
            // Only the first match acts, in this priority: open popup, HUD restart, jackpot close,
            // end-of-round back to level select, quit prompt on sketchbook select with settings
            // closed or on the main menu, then the nav back button.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if(PanelManager.Instance.popupController.isActiveAndEnabled)
                {
                    PanelManager.Instance.popupController.PopupCancelled();
                }
                else if(PNL_HUD.Inst && PNL_HUD.Inst.isActiveAndEnabled)
                {
                    PNL_HUD.Inst.Restart();
                }
                else if(PNL_Jackpot.Inst && PNL_Jackpot.Inst.isActiveAndEnabled)
                {
                    PNL_Jackpot.Inst.BtnClose();
                }
                else if(PNL_EOR.Inst && PNL_EOR.Inst.isActiveAndEnabled)
                {
                    PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.LevelSelect);
                    PNL_EOR.Inst.RemoveCurrentLevel();
                }
                else if((PNL_SketchbookSelect.Inst && PNL_SketchbookSelect.Inst.isActiveAndEnabled && !PanelManager.Instance.panels[(int)PanelID.Settings].isActiveAndEnabled) || (PNL_MainMenu.Inst && PNL_MainMenu.Inst.isActiveAndEnabled))
                {
                    PanelManager.Instance.popupController.PopupOrQueue(PopupWindowContainer.PopupIDs.Quit);
                }
                else if(PNL_Nav.Inst && PNL_Nav.Inst.backButton.activeInHierarchy)
                {
                    PNL_Nav.Inst.BtnBack();
                }
            }
        }
    }
}
