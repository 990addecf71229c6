using TMPro;
using UnityEngine;
using UnityEngine.UI;

// One row of the leaderboard: HODLLeaderboard fills its labels and icons.
public class HODLLeaderboardEntry : MonoBehaviour
{
    public TextMeshProUGUI Username;
    public TextMeshProUGUI HighScore;
    public TextMeshProUGUI Rank;
    public TextMeshProUGUI Reward_HODL;
    public TextMeshProUGUI Reward_GEM;
    public TextMeshProUGUI Reward_HANDS;
    public Image HighScoreIcon;
    public Image RankIcon;
}
