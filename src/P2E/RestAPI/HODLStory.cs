/*
 * Pages through a story of fading panels, one visible at a time, keeping the selection toggles and
 * the previous and next buttons in step. Enabling resets to page 0. Toggles react only when
 * switched on, and SetPage ignores the current page, so setting isOn in UpdatePage does not loop
 * back. Pages and SelectionToggles share indexes, so each page needs a toggle.
 */
using System.Collections.Generic;
using Essentials.UI.UIElements;
using UnityEngine;
using UnityEngine.UI;

public class HODLStory : MonoBehaviour
{
	public bool IsOpen;
	public List<AlphaFade> Pages;
	public List<Toggle> SelectionToggles;
	public Button PreviousButton;
	public Button NextButton;


	private int pageNumber;

	private void OnEnable()
	{
		pageNumber = 0;
		UpdatePage();
	}
	// Start is called before the first frame update
	void Start()
    {
		for (int i = 0; i < SelectionToggles.Count; i++)
		{
			var index = i;
			SelectionToggles[i].onValueChanged.AddListener((bool x) => 
			{
				if(x)
					SetPage(index);
			});
		}
    }

    public void UpdatePage()
	{
		if(Pages == null || Pages.Count == 0)
		{
			return;
		}

		for (int i = 0; i < Pages.Count; i++)
		{
			Pages[i].Hide();
		}

		SelectionToggles[pageNumber].isOn = true;
		Pages[pageNumber].Show();
		PreviousButton.interactable = pageNumber > 0;
		NextButton.interactable = pageNumber < Pages.Count - 1;
	}

	public void NextPage()
	{
		pageNumber = Mathf.Clamp(pageNumber+1, 0, Pages.Count-1);
		UpdatePage();
	}
	public void PreviousPage()
	{
		pageNumber = Mathf.Clamp(pageNumber - 1, 0, Pages.Count - 1);
		UpdatePage();
	}
	public void SetPage(int page)
	{
		if (page == pageNumber)
			return;

		pageNumber = page % Pages.Count;
		UpdatePage();
	}
}
