/*
 * Plain data classes for JsonUtility, one namespace per server call, each with a Root that the
 * response body maps onto. Field names must match the JSON keys exactly, since JsonUtility matches
 * by name and leaves unmatched fields at their defaults.
 */
using System;
using System.Collections.Generic;

// The game server's answers that the client reads with JsonUtility (public fields, as the server names them).
namespace HODLRestAPI.RetrieveAsset
{
    [Serializable]
    public class Root
    {
        public string status;
        public Asset asset;
    }

    [Serializable]
    public class Asset
    {
        /// <summary>
        /// The quantity is kept as the server's text, and turning it into a number is left to the
        /// caller.
        /// </summary>
        public string qty;
    }
}

namespace HODLRestAPI.SubmitScore
{
    [Serializable]
    public class Root
    {
        public bool success;
    }
}

namespace HODLRestAPI.LeaderBoard
{
    [Serializable]
    public class Root
    {
        public bool success;
        public string status;
        public Season season;
        public List<Highscore> highscores = new List<Highscore>();
    }

    [Serializable]
    public class Season
    {
        public string name;
        public string start;
        public string end;
        public string reward;
        public int remainingDays;
    }

    [Serializable]
    public class Highscore
    {
        public string user;
        public int highscore;
    }
}

namespace HODLRestAPI.LeaderBoardRewards
{
    [Serializable]
    public class Root
    {
        public RewardEntry[] rewards;
    }

    [Serializable]
    public class RewardEntry
    {
        public string rewardType;
        public long amount;
        public long[] rewardDistribution;
    }
}
