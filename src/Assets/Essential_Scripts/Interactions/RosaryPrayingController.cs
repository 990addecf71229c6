/*
 * Runs the on-screen rosary prayer. Start shows one rosary and, in prayer mode, loads a JSON
 * sequence and starts PrayingSequence. That coroutine walks the entries in order, moves the camera
 * to each entry's element and types out its pages. Page turns, FinishPrayerStep and
 * RevertPrayerStep only change shared fields, which the coroutine polls between waits to change
 * page or leave an entry. After the last entry the step button is rewired to load the main menu
 * scene.
 */
using ChartAndGraph;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RosaryPrayingController : MonoBehaviour
{
    public Camera MainCamera;

    [Header("Prayer Objects")]
    public RosaryObject ActivePrayerObject;
    public RosaryObject StandardRosary;
    public RosaryObject SevenPainsRosary;

    [Header("Prayer Text Elements")]
    public TMPro.TextMeshProUGUI TitleText;
    public TextWriterEffect PrayerText;
    public TextWriterEffect SuffixText;
    public TextWriterEffect PostPrayerText;

    [Header("UI and Interaction")]
    public Essentials.UI.UIElements.AlphaFade ViewerPanel;
    public Essentials.UI.UIElements.AlphaFade PrayerPanel;

    public TMPro.TextMeshProUGUI PrayerStepButtonText;
    public Button PrayerStepButton;

    public PageTurn Pageturner;

    /// <summary>
    /// Index of the entry being prayed; RevertPrayerStep lowers it by two because the coroutine
    /// adds one when an entry ends.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Page within the current entry: 0 is the main text, and 1 and up map to AdditionalText[page -
    /// 1].
    /// </summary>
    private int currentStep = 0;
    /// <summary>
    /// Set by page navigation to cut the current waits short, and cleared after each page pass.
    /// </summary>
    private bool currentTextStepFinished = false;
    private bool prayerStepFinished;
    /// <summary>
    /// While true, pages advance by themselves after a pause; any manual navigation clears it for
    /// the rest of the entry.
    /// </summary>
    private bool continueText;

    private RosaryPrayerSequence prayerSequence;

    void Start()
    {
        StandardRosary.gameObject.SetActive(false);
        SevenPainsRosary.gameObject.SetActive(false);

        switch (RosarySettings.PrayingObject)
        {
            case RosarySettings.PrayerObject.StandardRosary:
                ActivePrayerObject = StandardRosary;
                break;
            case RosarySettings.PrayerObject.SevenPainsRosary:
                ActivePrayerObject = SevenPainsRosary;
                break;
            // Any other setting keeps the ActivePrayerObject assigned in the inspector.
            default:
                break;
        }

        ActivePrayerObject.gameObject.SetActive(true);


        if (RosarySettings.PrayingMode == RosarySettings.RosaryMode.Prayer)
        {
            // Tries the Latin file first, named with the suffix _Latein, and falls back to the
            // plain name if that fails; a missing Latin file still logs an error.
            if(RosarySettings.IsLatin)
            {
                prayerSequence = LoadFromResources(RosarySettings.PrayerName + "_Latein");                
            }
            
            if(prayerSequence == null)
            {
                prayerSequence = LoadFromResources(RosarySettings.PrayerName);
            }

            StartCoroutine(PrayingSequence());

            PrayerPanel.Show();
            ViewerPanel.Hide();
        }
        else
        {
            PrayerPanel.Hide();
            ViewerPanel.Show();
        }

        // A jump sets the page directly and stops automatic advancing, like the next and previous
        // handlers.
        Pageturner.OnJumpToPage += (page) =>
        {
            currentStep = page;

            currentTextStepFinished = true;
            continueText = false;
        };

        Pageturner.OnNextPage += NextTextPage;
        Pageturner.OnPreviousPage += PreviousTextPage;
    }

    private IEnumerator PrayingSequence()
    {
        // The chain is pulled toward its rest pose for the whole prayer.
        ActivePrayerObject.SlowReset = true;
        PrayerStepButton.interactable = false;

        yield return new WaitForSeconds(1f);

        Dictionary<int, RosaryElement> rosaryObjects = new Dictionary<int, RosaryElement>();
        // Maps PrayerSequenceIndex to element; the root goes in first, so a list element with the
        // same index replaces it.
        rosaryObjects[ActivePrayerObject.RootElement.PrayerSequenceIndex] = ActivePrayerObject.RootElement;

        for (int i = 0; i < ActivePrayerObject.RosaryElements.Count; i++)
        {
            rosaryObjects[ActivePrayerObject.RosaryElements[i].PrayerSequenceIndex] = ActivePrayerObject.RosaryElements[i];
        }

        ActivePrayerObject.RootElement.FocusCamera(MainCamera, 1f);

        while (currentIndex < prayerSequence.Entries.Length)
        {
            prayerStepFinished = false;

            // Reverting on the first entry takes currentIndex to -2, the increment makes it -1,
            // and this clamp restarts at 0; from entry 3 a revert gives 1, then 2, the previous
            // entry.
            if (currentIndex < 0)
                currentIndex = 0;

            PrayerStepButton.interactable = false;

            SuffixText.WriteText("");
            PostPrayerText.WriteText("");

            RosaryPrayerSequenceEntry entry = prayerSequence.Entries[currentIndex];

            rosaryObjects.TryGetValue(entry.ComponentFocusIndex, out RosaryElement element); // no element: the focus stays

            if(element != null)
            {
                element.FocusCamera(MainCamera, 1f);
            }

            // Missing button text is written into the entry itself by language, so it stays set if
            // the entry is shown again.
            if (entry.ButtonText == null)
            {
                if(RosarySettings.IsLatin)
                {
                    entry.ButtonText = "Orationem continuare";
                }
                else
                {
                    entry.ButtonText = "Gebet fortsetzen";
                }                
            }

            PrayerStepButtonText.text = entry.ButtonText;


            // One page for the main text plus one per AdditionalText item; the page turner appears
            // only with two or more pages.
            int maximumpages = 1;

            if(entry.AdditionalText != null)
            {
                maximumpages += entry.AdditionalText.Length;
            }

            if(maximumpages > 1)
            {
                Pageturner.SetMaxPages(maximumpages);
                Pageturner.GetComponent<Essentials.UI.UIElements.AlphaFade>().Show();
            }
            else
            {
                Pageturner.GetComponent<Essentials.UI.UIElements.AlphaFade>().Hide();
            }

            continueText = true;

            currentStep = 0;
            while (true)
            {
                Pageturner.SetCurrentPageVisuals(currentStep);

                bool skipWriting = true;

                // Stepping back past page 0 clamps there without rewriting and stops auto advance.
                if(currentStep < 0)
                {
                    currentStep = 0;
                    skipWriting = false;
                    continueText = false;
                }

                // Stepping past the last page clamps to it, enables the step button and stops auto
                // advance, leaving the text as is; with 3 pages, auto advance reaches step 3 after
                // page 2 and lands here.
                if(currentStep >= maximumpages)
                {
                    currentStep = (maximumpages - 1);
                    PrayerStepButton.interactable = true;
                    skipWriting = false;
                    continueText = false;
                }

                // When true the current page is written; each wait below also ends early once
                // navigation or finishing sets a flag.
                if (skipWriting)
                {

                    if (currentStep == 0)
                    {
                        TitleText.text = entry.PrayingTitle;
                        PrayerText.WriteText(entry.PrayingText);
                        yield return new WaitUntil(() => !PrayerText.IsWriting || prayerStepFinished || currentTextStepFinished);
                        yield return WaitForSecondsOrUntil(0.5f, () => prayerStepFinished || currentTextStepFinished);

                        SuffixText.WriteText(entry.PrayingSuffix);
                        yield return new WaitUntil(() => !SuffixText.IsWriting || prayerStepFinished || currentTextStepFinished);
                        yield return WaitForSecondsOrUntil(1f, () => prayerStepFinished || currentTextStepFinished);

                        if (!string.IsNullOrEmpty(entry.PrayingTextPostfix))
                        {
                            PostPrayerText.WriteText(entry.PrayingTextPostfix);
                            yield return new WaitUntil(() => !PostPrayerText.IsWriting || prayerStepFinished || currentTextStepFinished);

                            yield return WaitForSecondsOrUntil(1f, () => prayerStepFinished || currentTextStepFinished);
                        }

                        
                    }
                    else
                    {
                        if(entry.AdditionalText != null)
                        {
                            // Keeps the index inside AdditionalText when currentStep has run past
                            // its end.
                            if(currentStep - 1 >= entry.AdditionalText.Length)
                            {
                                currentStep = entry.AdditionalText.Length;
                            }

                            RosaryPrayerTextEntry additionalEntry = entry.AdditionalText[currentStep - 1];
                            TitleText.text = additionalEntry.PrayingTitle;

                            PrayerText.WriteText(additionalEntry.PrayingText);
                            yield return new WaitUntil(() => !PrayerText.IsWriting || prayerStepFinished || currentTextStepFinished);
                            yield return WaitForSecondsOrUntil(0.5f, () => prayerStepFinished || currentTextStepFinished);

                            SuffixText.WriteText(additionalEntry.PrayingSuffix);
                            yield return new WaitUntil(() => !SuffixText.IsWriting || prayerStepFinished || currentTextStepFinished);
                            yield return WaitForSecondsOrUntil(1f, () => prayerStepFinished || currentTextStepFinished);
                        }
                    }
                }

                // The step button becomes usable once the last page is reached.
                if(currentStep >= maximumpages-1)
                {
                    PrayerStepButton.interactable = true;
                }

                yield return WaitForSecondsOrUntil(2f, () => prayerStepFinished || currentTextStepFinished);

                if (continueText)
                {
                    currentStep++;
                }
                else
                {
                    // Without auto advance the loop waits here for a page turn, jump or finish.
                    yield return new WaitUntil(() => prayerStepFinished || currentTextStepFinished);
                }

                if (prayerStepFinished)
                {
                    break;
                }

                // Cleared so the next pass's waits are not cut short by navigation that has
                // already been handled.
                currentTextStepFinished = false;

                yield return new WaitForFixedUpdate();                
            }

            // The inner loop only exits when prayerStepFinished is set, so this wait passes at
            // once.
            yield return new WaitUntil(() => prayerStepFinished);

            currentIndex++;
        }

        PrayerStepButtonText.text = "Gebet beenden";
        // Old listeners are removed so the final click only changes scene.
        PrayerStepButton.onClick.RemoveAllListeners();
        PrayerStepButton.onClick.AddListener(() =>
        {
            Sollevik.MasterScene.MasterScene_Manager._Instance._ChangeScene("Rosary_MainMenu");
        });

        ActivePrayerObject.RootElement.FocusCamera(MainCamera, 1f);
    }

    /// <summary>
    /// Ends the current entry's page loop; the coroutine then moves on to the next entry.
    /// </summary>
    public void FinishPrayerStep()
    {
        prayerStepFinished = true;
    }

    /// <summary>
    /// Ends the entry like FinishPrayerStep, but the coroutine's increment then lands on the
    /// previous entry.
    /// </summary>
    public void RevertPrayerStep()
    {
        prayerStepFinished = true;
        currentIndex -= 2;
    }

    public void NextTextPage()
    {
        currentStep++;
        currentTextStepFinished = true;
        continueText = false;
    }

    public void PreviousTextPage()
    {
        currentStep--;
        currentTextStepFinished = true;
        continueText = false;
    }

    /// <summary>
    /// Checks the condition before each frame's wait, so a true condition returns at once; time
    /// uses scaled Time.deltaTime, so with a time scale of zero only the condition ends the wait.
    /// </summary>
    private IEnumerator WaitForSecondsOrUntil(float seconds, Func<bool> condition)
    {
        float t = 0f;
        while (t < seconds)
        {
            if (condition())
                yield break;

            t += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Reads a TextAsset from Resources and parses it with Unity's JsonUtility into the
    /// serializable classes below; returns null with a logged error if the asset is missing or
    /// parsing throws.
    /// </summary>
    private static RosaryPrayerSequence LoadFromResources(string jsonFileName)
    {
        // Lade die JSON-Datei aus dem Resources-Ordner
        TextAsset jsonFile = Resources.Load<TextAsset>(jsonFileName);

        if (jsonFile == null)
        {
            Debug.LogError($"JSON-Datei '{jsonFileName}' nicht gefunden im Resources-Ordner.");
            return null;
        }

        try
        {
            // Deserialisiere die JSON-Daten in eine RosaryPrayerSequence
            return JsonUtility.FromJson<RosaryPrayerSequence>(jsonFile.text);
        }
        catch (Exception ex)
        {
            Debug.LogError("Fehler beim Deserialisieren der JSON-Datei: " + ex.Message);
            return null;
        }
    }
}

/// <summary>
/// One prayer step from the JSON: main page text, optional extra pages, the element to focus given
/// by its PrayerSequenceIndex, and optional button text.
/// </summary>
[System.Serializable]
public class RosaryPrayerSequenceEntry
{
    public string PrayingTitle;

    public string PrayingText;

    public string PrayingSuffix;

    public string PrayingTextPostfix;

    public RosaryPrayerTextEntry[] AdditionalText;

    public int ComponentFocusIndex;

    public string ButtonText;
}

/// <summary>
/// One extra page of an entry; unlike the main page it has no postfix line.
/// </summary>
[System.Serializable]
public class RosaryPrayerTextEntry
{
    public string PrayingTitle;

    public string PrayingText;

    public string PrayingSuffix;
}

/// <summary>
/// Root of the JSON file; entries are prayed in array order.
/// </summary>
[System.Serializable]
public class RosaryPrayerSequence
{
    public RosaryPrayerSequenceEntry[] Entries;
}
