/*
 * Shows the pooled drawing pencil and keeps its unlock state in PlayerPrefs. Outside a fade or
 * hint role, the pencil sways along a curve. FadeOut runs its fade as a coroutine on Game.Inst,
 * which keeps running after the pencil is deactivated; the handle is kept in fadeIe so that
 * Enable, Disable or a new FadeOut can stop it. The purchase methods share one unlock route that
 * sets Unlocked and AtLeastOneBought.
 */
using UnityEngine;
using System.Collections;
using ZaldeVo.ExtensionMethods;
using DWTD4.Extensions;
using DWTD4;

public class Pencil : PooledObject
{
    public LocIDs nameId;
    public Rarity rarity;
    public DrawnLine linePrefab;
    public Sprite menuSprite;
    public float animationAngleMin;
    public float animationAngleMax;
    public float animationLength;
    public AnimationCurve rotationCurve;
    public float fadeTime;
    public bool initiallyUnlocked;
    public bool free;
    public int coinCost;
    public int adCost;
    public bool canIap;
    [Header("FX")]
    public Gradient gradient;

    private SpriteRenderer spriteRenderer;
    private float initAlpha;
    private IEnumerator fadeIe;
    private bool isHintPencil;

    public int AdsWatched
    {
        get
        {
            // The key includes nameId, so each pencil keeps its own ad count, starting at 0.
            return PlayerPrefs.GetInt("AdsWatched" + nameId, 0);
        }
        set
        {
            PlayerPrefs.SetInt("AdsWatched" + nameId, value);
        }
    }

    public bool Unlocked
    {
        get
        {
            // initiallyUnlocked overrides the stored flag, so setting Unlocked to false can't lock
            // such a pencil.
            return initiallyUnlocked || PlayerPrefs.GetInt("Unlocked" + nameId, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Unlocked" + nameId, value ? 1 : 0);
        }
    }

    public static bool AtLeastOneBought
    {
        get
        {
            return PlayerPrefs.GetInt("AtLeastOneBought", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("AtLeastOneBought", value ? 1 : 0);
        }
    }

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        initAlpha = spriteRenderer.color.a;
    }

    void Update()
    {
        if(fadeIe == null && !isHintPencil)
        {
            // The phase is Time.time % animationLength / animationLength, in [0, 1): with a length
            // of 2 at time 5 it is 0.5, and the curve value there sets the angle between min and
            // max.
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(animationAngleMin, animationAngleMax, rotationCurve.Evaluate(Time.time % animationLength / animationLength)));
        }
        bool isPencilVisible = 
            (DrawingManager.Inst.PencilInstance.gameObject.activeSelf
            && DrawingManager.Inst.PencilInstance.spriteRenderer.color.a > 0);
        // A hint pencil shows only while the drawing pencil is hidden: when its enabled state
        // equals the drawing pencil's visibility, it is set to the opposite of whether that pencil
        // is active.
        if (isHintPencil && DrawingManager.Inst.PencilInstance
            && isPencilVisible == spriteRenderer.enabled)
        {
            spriteRenderer.enabled = !DrawingManager.Inst.PencilInstance.gameObject.activeSelf;
        }
    }

    public void Enable(bool _isHintPencil = false)
    {
        // Stopping a running fade keeps its finish callback from deactivating the pencil after it
        // is re-enabled.
        if(fadeIe != null)
        {
            Game.Inst.StopCoroutine(fadeIe);
            fadeIe = null;
        }
        isHintPencil = _isHintPencil;
        if (isHintPencil)
        {
            // Update skips the sway for a hint pencil, so it is fixed at the angle halfway between
            // min and max.
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(animationAngleMin, animationAngleMax, 0.5f));
        }
        gameObject.SetActive(true);
        spriteRenderer.color = spriteRenderer.color.SetAlpha(initAlpha);
        AudioController.Play("Line_Draw_Start");
        AudioController.Play("Line_Draw_Lp");
    }

    public void Disable()
    {
        if (fadeIe != null)
        {
            Game.Inst.StopCoroutine(fadeIe);
            fadeIe = null;
        }
        spriteRenderer.color = spriteRenderer.color.SetAlpha(0);
        gameObject.SetActive(false);
    }

    public void FadeOut(System.Action onFinish = null, bool hidePencilImmediately = false)
    {
        AudioController.Stop("Line_Draw_Lp");
        AudioController.Play("Line_Draw_End");

        if (fadeIe != null)
        {
            Game.Inst.StopCoroutine(fadeIe);
        }
        // With hidePencilImmediately the duration is 0; fadeIe is cleared in the finish callback
        // so a finished fade isn't stopped again.
        Game.Inst.StartCoroutine(fadeIe = EdUtils.TimerLoop(hidePencilImmediately ? 0 : fadeTime, (t) =>
        {
            spriteRenderer.color = spriteRenderer.color.SetAlpha(Mathf.Lerp(initAlpha, 0, t));
        }, () =>
        {
            fadeIe = null;
            gameObject.SetActive(false);
            onFinish?.Invoke();
        }));
    }

    internal bool CoinPurchase()
    {
        // A free pencil skips both the check and the charge; otherwise 300 coins with a cost of
        // 250 leaves 50. When coins fall short, the store screen opens and false is returned.
        if (Game.TotalCoins >= coinCost || free)
        {
            if (!free)
            {
                Game.TotalCoins -= coinCost;
            }

            AnalyticsManager.SendGameAnalyticEvent(string.Format("PencilUnlock:{0}", nameId));
            AudioController.Play("UI_Buy_Pencil");
            Unlocked = true;
            AtLeastOneBought = true;
            return true;
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.PencilSelect, PanelID.Store);
            return false;
        }
    }

    internal bool AdWatched()
    {
        // The stored count rises before the comparison, and the pencil unlocks only when it equals
        // adCost exactly: with adCost 3, the third call unlocks it and later calls return false.
        if(++AdsWatched == adCost)
        {
            AnalyticsManager.SendGameAnalyticEvent(string.Format("PencilUnlock:{0}", nameId));
            AudioController.Play("UI_Buy_Pencil");
            Unlocked = true;
            AtLeastOneBought = true;
            return true;
        }
        return false;
    }

    internal void IapPurchase()
    {
        if (canIap)
        {
            // The product id is the enum name of nameId; nothing happens when canIap is false.
            Purchaser.Inst.PurchaseProduct(nameId.ToString());
        }
    }
}
