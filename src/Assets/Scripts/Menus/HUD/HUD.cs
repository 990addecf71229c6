using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD: prompt lines, the NPC dialogue line, the loading and win messages, the boss bar and the dialogue popups.
/// Setting a text shows it; an empty text hides it.
/// </summary>
public class HUD : MonoBehaviour
{
    #region Instance

    private static HUD instance;

    public static HUD GetSingleton
    {
        get
        {
            return instance;
        }
    }
    #endregion

    public TMP_Text InfoText;
    public TMP_Text FokusInfoText;
    public TMP_Text DialogText;
    public GameObject LoadingMessage;
    public GameObject WinMessage;
    public Slider Bossbar;
    public TMP_Text BossName;
    public DialogMessage DialogMessage;

    public string Info { set { SetText(InfoText, value); } }
    public string FokusInfo { set { SetText(FokusInfoText, value); } }
    public string dialog { set { SetText(DialogText, value); } }
    public bool IsLoading { set { if (LoadingMessage) LoadingMessage.SetActive(value); } }

    private void Awake()
    {
        instance = this;
    }

    private static void SetText(TMP_Text target, string text)
    {
        if (!target)
            return;
        target.text = text;
        target.gameObject.SetActive(!string.IsNullOrEmpty(text));
    }
}
