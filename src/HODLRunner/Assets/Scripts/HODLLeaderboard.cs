/*
 * Drives a paged leaderboard panel for four difficulty boards. The header toggles and the refresh
 * button start the REST service's fetch coroutine, and answers come back through its static
 * success and failure events, which Start subscribes and OnDestroy removes. AssignData drops
 * answers for a board that is not shown. Otherwise it fills the season name, time left, reward
 * summary and the rows of the current page, then keeps the board in currentData. NextPage and
 * PreviousPage only move CurrentPage and redraw from currentData without a new fetch, and
 * UpdatePageButtons sets the arrows from CurrentPage and MaxPages.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HODLRestAPI.LeaderBoard;
using HODLRestAPI.LeaderBoardRewards;
using Root = HODLRestAPI.LeaderBoard.Root;

public class HODLLeaderboard : MonoBehaviour
{
  public int CurrentDifficulty = 0;
  /// <summary>
  /// Static, so it is shared by every instance; AssignData overwrites the entry for a difficulty
  /// with each board it accepts.
  /// </summary>
  public static Dictionary<int, Root> LeaderboardsData = new Dictionary<int, Root>();
  public int CurrentPage = 0;
  public int EntryCount = 10;
  /// <summary>
  /// Ceiling of highscore count over row count: 23 scores on 10 rows gives 2 full pages plus 1 for
  /// the remaining 3, so 3. It reads currentData, so it only holds once a board has arrived.
  /// </summary>
  public int MaxPages
  {
    get
    {
      int maxPages = currentData.highscores.Count / HighScoreEntries.Count;

      if (currentData.highscores.Count % HighScoreEntries.Count > 0) maxPages++;

      return maxPages;
    }
  }

  // Header
  public Toggle ShowFreeToggle;
  public Toggle ShowEasyToggle;
  public Toggle ShowMediumToggle;
  public Toggle ShowLegendaryToggle;

  // Body
  public TextMeshProUGUI PageLabel;
  public Button PreviousPageButton;
  public Button NextPageButton;
  public Button RefreshButton;

  // Footer
  public TextMeshProUGUI SeasonName;
  public TextMeshProUGUI RemainingDays;
  public List<TextMeshProUGUI> RewardAmounts = new List<TextMeshProUGUI>();
  public List<HODLLeaderboardEntry> HighScoreEntries = new List<HODLLeaderboardEntry>();
  public Sprite Icon_First;
  public Sprite Icon_Second;
  public Sprite Icon_Third;
  public Sprite Icon_Rest;
  public Sprite Icon_Energy;
  public Sprite Icon_HODL;


  /// <summary>
  /// Null until the first accepted board; until then NextPage and PreviousPage do nothing.
  /// </summary>
  private Root currentData;


  public void SetDifficulty(int difficulty)
  {
    // CurrentPage is kept as it is, so the new board opens at the same page index.
    CurrentDifficulty = difficulty;


    // The coroutine's result is not read here; the board reaches AssignData through the success
    // event subscribed in Start. Because the coroutine runs on this component, it stops if the
    // object is destroyed or deactivated.
    StartCoroutine(HODLRestService.Instance._FetchLeaderboardAPICoroutine(CurrentDifficulty, EntryCount));
  }

  public void NextPage()
  {
    if (currentData != null)
    {
      CurrentPage++;
      CurrentPage = Mathf.Clamp(CurrentPage, 0, MaxPages);
      // Shown 1-based with two digits, so page index 0 reads "01".
      PageLabel.text = $"{CurrentPage + 1:D2}";
      AssignData(CurrentDifficulty, currentData);

      UpdatePageButtons();
    }
  }

  public void PreviousPage()
  {
    if (currentData != null)
    {
      var maxHighscores = currentData.highscores.Count / HighScoreEntries.Count;
      CurrentPage--;
      CurrentPage = Mathf.Clamp(CurrentPage, 0, maxHighscores);
      PageLabel.text = $"{CurrentPage + 1:D2}";
      AssignData(CurrentDifficulty, currentData);

      UpdatePageButtons();
    }
  }

  private void Start()
  {
    // The page size is the number of active HODLLeaderboardEntry components under this object, in
    // hierarchy order. This replaces any list set in the Inspector.
    HighScoreEntries = new List<HODLLeaderboardEntry>(GetComponentsInChildren<HODLLeaderboardEntry>());

    // The events are static, so these handlers must come off in OnDestroy. They are added before
    // the first fetch so that its answer is not missed.
    HODLRestService.OnRetrieveLeaderboardSuccess += AssignData;
    HODLRestService.OnRetrieveLeaderboardFailed += HODLRestService_OnRetrieveLeaderboardFailed;

    SetDifficulty(CurrentDifficulty);

    if (ShowFreeToggle)
    {
      // Only switching a toggle on fetches; turning it off does nothing, so moving from one toggle
      // to another fetches once, for the one turned on.
      ShowFreeToggle.onValueChanged.AddListener((state) =>
      {
        if (state)
        {
          SetDifficulty(0);
        }
      });
    }

    if (ShowEasyToggle)
    {
      ShowEasyToggle.onValueChanged.AddListener((state) =>
      {
        if (state)
        {
          SetDifficulty(1);
        }
      });
    }

    if (ShowMediumToggle)
    {
      ShowMediumToggle.onValueChanged.AddListener((state) =>
      {
        if (state)
        {
          SetDifficulty(2);
        }
      });
    }

    if (ShowLegendaryToggle)
    {
      ShowLegendaryToggle.onValueChanged.AddListener((state) =>
      {
        if (state)
        {
          SetDifficulty(3);
        }
      });
    }

    if (RefreshButton)
    {
      RefreshButton.onClick.AddListener(() =>
      {
        // Stays disabled until the success or failure handler restores it.
        RefreshButton.interactable = false;
        RefreshButton.GetComponentInChildren<TextMeshProUGUI>().text = "Is refreshing...";

        StartCoroutine(HODLRestService.Instance._FetchLeaderboardAPICoroutine(CurrentDifficulty, EntryCount));
      });
    }
  }

  /// <summary>
  /// On failure only the refresh button is restored; the board already shown stays.
  /// </summary>
  private void HODLRestService_OnRetrieveLeaderboardFailed(string obj)
  {
    if (RefreshButton)
    {
      RefreshButton.interactable = true;
      RefreshButton.GetComponentInChildren<TextMeshProUGUI>().text = "Refresh";
    }
  }

  private void AssignData(int difficulty, Root data)
  {
    if (difficulty != CurrentDifficulty) return; // a late answer for a board no longer shown

    if (RefreshButton)
    {
      RefreshButton.interactable = true;
      RefreshButton.GetComponentInChildren<TextMeshProUGUI>().text = "Refresh";
    }

    LeaderboardsData[difficulty] = data;
    SeasonName.text = data.season.name.Replace("Gem Fighter (easy)", "").Trim();

    // AdjustToUniversal gives the end time in UTC so it can be subtracted from UtcNow; an end 2
    // days 5 hours 30 minutes ahead shows "2d 5h 30m remaining". If parsing fails, the label keeps
    // its previous text.
    if (System.DateTime.TryParse(data.season.end, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var seasonEnd))
    {
      var now = System.DateTime.UtcNow;
      var diff = seasonEnd - now;
      int days = diff.Days;
      int hours = diff.Hours;
      int minutes = diff.Minutes;
      RemainingDays.text = $"{days}d {hours}h {minutes}m remaining";
    }

    RewardEntry hodlReward = null;
    RewardEntry gemReward = null;
    RewardEntry hdlReward = null;

    HODLRestAPI.LeaderBoardRewards.Root rewardsList = null;

    // The reward field holds a JSON array as text. JsonUtility cannot read a top-level array, so
    // the text is wrapped as the value of a "rewards" property. "None" or empty leaves rewardsList
    // null.
    if (data.season.reward != "None" && data.season.reward != "")
    {
      rewardsList = JsonUtility.FromJson<HODLRestAPI.LeaderBoardRewards.Root>("{\"rewards\":" + data.season.reward + "}");
    }


    // RewardAmounts has one label per difficulty, indexed by it. Board 0 shows the score-to-energy
    // rate instead of parsed rewards.
    if (difficulty == 0)
    {
      if (difficulty < RewardAmounts.Count)
      {
        RewardAmounts[difficulty].text = "1 Energy per " + HODLController.ScorePerEnergy + " Score";
      }
    }
    else
    {
      if (rewardsList == null)
      {
        if (difficulty < RewardAmounts.Count)
        {
          RewardAmounts[difficulty].text = "Unknown";
        }
      }
      else if (rewardsList.rewards.Length > 0)
      {
        // If two entries share a type, the later one wins.
        for (int i = 0; i < rewardsList.rewards.Length; i++)
        {
          if (rewardsList.rewards[i].rewardType == "HODL") hodlReward = rewardsList.rewards[i];
          if (rewardsList.rewards[i].rewardType == "GEM") gemReward = rewardsList.rewards[i];
          if (rewardsList.rewards[i].rewardType == "HAND") hdlReward = rewardsList.rewards[i];
        }
        if (difficulty < RewardAmounts.Count)
        {
          // The summary shows the amount of the first reward, whatever its type.
          RewardAmounts[difficulty].text = rewardsList.rewards[0].amount.ToString() ?? "";
        }
      }
      else
      {
        if (difficulty < RewardAmounts.Count)
        {
          RewardAmounts[difficulty].text = "None";
        }
      }
    }


    for (int i = 0; i < HighScoreEntries.Count; i++)
    {
      // Position in the whole board: with 10 rows, row 3 on page index 2 is entry 23 and shows
      // rank 24.
      var entryOnPage = i + CurrentPage * HighScoreEntries.Count;
      // Every text is cleared first, so rows past the end of the board stay empty.
      HighScoreEntries[i].Username.text = HighScoreEntries[i].HighScore.text = HighScoreEntries[i].Rank.text = HighScoreEntries[i].Reward_HODL.text = HighScoreEntries[i].Reward_GEM.text = HighScoreEntries[i].Reward_HANDS.text = "";
      if (entryOnPage < data.highscores.Count)
      {
        var highScoreEntry = data.highscores[entryOnPage];
        HighScoreEntries[i].Username.text = highScoreEntry.user;

        HighScoreEntries[i].HighScore.text = highScoreEntry.highscore.ToString() ?? "";

        HighScoreEntries[i].Rank.text = (entryOnPage + 1).ToString() ?? "";

        if (difficulty == 0)
        {
          // On board 0 the HODL column shows the score divided by ScorePerEnergy, next to the
          // energy icon.
          HighScoreEntries[i].Reward_HODL.text = (highScoreEntry.highscore / HODLController.ScorePerEnergy).ToString() ?? "";
          HighScoreEntries[i].HighScoreIcon.sprite = Icon_Energy;
        }
        else
        {
          // "0" stays when there is no HODL reward or the rank is past its distribution.
          HighScoreEntries[i].Reward_HODL.text = "0";
          HighScoreEntries[i].HighScoreIcon.sprite = Icon_HODL;
          if (rewardsList == null)
          {
            HighScoreEntries[i].Reward_HODL.text = "Unknown";
          }
          else if (hodlReward != null)
          {
            if (entryOnPage < hodlReward.rewardDistribution.Length)
            {
              // Shown in thousands, so 25000 becomes "25k".
              HighScoreEntries[i].Reward_HODL.text = (hodlReward.rewardDistribution[entryOnPage] / 1000L).ToString() + "k";
            }
          }
        }
        // The GEM and HANDS columns are filled on every board, 0 included. They stay empty when
        // there is no such reward or the rank is past its distribution.
        if (gemReward != null)
        {
          if (entryOnPage < gemReward.rewardDistribution.Length)
          {
            HighScoreEntries[i].Reward_GEM.text = gemReward.rewardDistribution[entryOnPage].ToString() ?? "";
          }
        }
        if (hdlReward != null)
        {
          if (entryOnPage < hdlReward.rewardDistribution.Length)
          {
            HighScoreEntries[i].Reward_HANDS.text = hdlReward.rewardDistribution[entryOnPage].ToString() ?? "";
          }
        }


        // Medals go by overall rank, so they appear only on the first page.
        HighScoreEntries[i].RankIcon.sprite = Icon_Rest;
        if(entryOnPage == 0) HighScoreEntries[i].RankIcon.sprite = Icon_First;
        if(entryOnPage == 1) HighScoreEntries[i].RankIcon.sprite = Icon_Second;
        if(entryOnPage == 2) HighScoreEntries[i].RankIcon.sprite = Icon_Third;
      }
    }

    // Stored after drawing; paging redraws from this board.
    currentData = data;

    UpdatePageButtons();
  }

  private void OnDestroy()
  {
    HODLRestService.OnRetrieveLeaderboardSuccess -= AssignData;
    HODLRestService.OnRetrieveLeaderboardFailed -= HODLRestService_OnRetrieveLeaderboardFailed;
  }

  private void UpdatePageButtons()
  {
    // With 3 pages, index 0 disables Previous and index 2 disables Next; a single page disables
    // both.
    PreviousPageButton.interactable = true;
    NextPageButton.interactable = true;

    if (CurrentPage == 0) { PreviousPageButton.interactable = false; }

    if (CurrentPage >= MaxPages - 1) { NextPageButton.interactable = false; }
  }
}
