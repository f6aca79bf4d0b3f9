/*
 * Registers as Inst; tapping to play reports the first interaction to analytics and shows the
 * banner.
 */
using UnityEngine;

public class PNL_MainMenu : MonoBehaviour
{
    public static PNL_MainMenu Inst { get; private set; }

    private void Awake()
    {
        Inst = this;
    }

    public void OnEnable()
    {}

    public void BtnTapToPlay()
    {
        AnalyticsManager.CheckFirstInteraction();
        
        AdManager.SetBannerShown(true);
    }
}
