/*
 * Builds page buttons from a hidden template and turns clicks into events. The previous, next and
 * page buttons only raise OnPreviousPage, OnNextPage and OnJumpToPage, so the owner changes the
 * page itself and then calls SetCurrentPageVisuals to show it. SetMaxPages has to run first,
 * because the visuals count the buttons it created.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The page control of a text with several pages: previous and next buttons, one button per page, and the "n/m" label.
public class PageTurn : MonoBehaviour
{
    public event Action<int> OnJumpToPage;
    public event Action OnNextPage;
    public event Action OnPreviousPage;

    public Button PreviousButton;
    public Button NextButton;
    public Button PageButtonTemplate;
    public TextMeshProUGUI PageLabel;

    readonly List<Button> pageButtons = new List<Button>();

    private void Awake()
    {
        PreviousButton.onClick.AddListener(() => OnPreviousPage?.Invoke());
        NextButton.onClick.AddListener(() => OnNextPage?.Invoke());
        // The template stays hidden and serves only as the source of clones, which are placed
        // under its parent.
        PageButtonTemplate.gameObject.SetActive(false);
    }

    public void SetMaxPages(int pages)
    {
        foreach (var button in pageButtons)
            Destroy(button.gameObject);
        pageButtons.Clear();
        for (int i = 0; i < pages; i++)
        {
            // Each listener captures its own copy of the index, not the shared loop variable i.
            int page = i;
            var button = Instantiate(PageButtonTemplate, PageButtonTemplate.transform.parent);
            button.gameObject.SetActive(true);
            button.onClick.AddListener(() => OnJumpToPage?.Invoke(page));
            pageButtons.Add(button);
        }
    }

    public void SetCurrentPageVisuals(int pageIndex)
    {
        // The index is clamped to the existing buttons: with 3 pages and index 5, page becomes 2,
        // button 2 is disabled, Next is off and the label reads "3/3". With no buttons the range
        // is 0..0, so both arrows are off and the label reads "1/0".
        int page = Mathf.Clamp(pageIndex, 0, Mathf.Max(pageButtons.Count - 1, 0));
        for (int i = 0; i < pageButtons.Count; i++)
            pageButtons[i].interactable = i != page;
        PreviousButton.interactable = page > 0;
        NextButton.interactable = page < pageButtons.Count - 1;
        PageLabel.text = (page + 1) + "/" + pageButtons.Count;
    }
}
