/*
 * Shows one tutorial page at a time: number, title, text, sprite and an optional raw texture,
 * whose object is hidden when the page has none. Enabling resets to the first page, and NextPage
 * wraps, so with 4 pages index 3 returns to 0. Numbers are one-based with two digits, so index 0
 * reads 01.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HODLTutorial : MonoBehaviour
{
    public TextMeshProUGUI PageNumberLabel;
    public TextMeshProUGUI PageTitle;
    public TextMeshProUGUI PageText;
    public Image PageImage;
    public RawImage PageRawImage;

    public List<Page> Pages;

    private int pageNumber;

    private void OnEnable()
    {
        pageNumber = 0;
        UpdatePage();
    }
    public void UpdatePage()
	{
		if (Pages == null || Pages.Count == 0)
		{
			return;
		}

        var page = Pages[pageNumber];
        PageNumberLabel.text = (pageNumber+1).ToString("D2");
        PageTitle.text = page.Title;
        PageText.text = page.Text;
        PageImage.sprite = page.Image;

        if(page.RawImage)
		{
            PageRawImage.gameObject.SetActive(true);
            PageRawImage.texture = page.RawImage;
        }
		else
		{
            PageRawImage.gameObject.SetActive(false);
        }
    }
    public void NextPage()
    {
        pageNumber = (pageNumber+1)%Pages.Count;
        UpdatePage();
    }

    [System.Serializable]
    public class Page{
        public Sprite Image;
        public Texture2D RawImage;
        public string Title;
        [TextArea]
        public string Text;
    }

}
