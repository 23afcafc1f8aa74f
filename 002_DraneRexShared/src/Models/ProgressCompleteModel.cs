using System.Collections.Generic;

namespace DraneRex.Shared.Models
{
    /// <summary>
    /// The result of one finished game, shown by the results screen.
    /// </summary>
    public class ProgressCompleteModel
    {
        public ProgressCompleteModel(int gameScorePercent, int gameDurationSecs, List<History> sessionSentenceHistoryList, Achievement achievement)
        {
            GameScorePercent = gameScorePercent;
            GameDurationSecs = gameDurationSecs;
            SessionSentenceHistoryList = sessionSentenceHistoryList;
            Achievement = achievement;
        }

        public int GameScorePercent { get; }
        public int GameDurationSecs { get; }
        public List<History> SessionSentenceHistoryList { get; }
        /// <summary>
        /// An empty Achievement (Id 0) when nothing new was awarded.
        /// </summary>
        public Achievement Achievement { get; }
    }
}
