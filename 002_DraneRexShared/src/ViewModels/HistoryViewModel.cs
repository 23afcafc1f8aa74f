/*
 * Keeps a process-wide, in-memory list of recent sentences and their spoken text. Init loads the
 * save-data history table once, splitting multi-line rows into one entry per line.
 * AddSentenceToHistoryList puts new entries at the front and caps the list length.
 * GetSentenceHistoryQuery joins the list back into newline-separated text for a parameterised
 * UPDATE. SessionString tags each added entry so the current session's entries can be filtered
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ViewModels
{
    public class HistoryViewModel
    {
        /// <summary>
        /// Holds the database rows only while Init splits them; it is cleared afterwards.
        /// </summary>
        private static List<History> _rawHistoryList = new List<History>();
        /// <summary>
        /// Newest entry first; shared by every caller because all members are static.
        /// </summary>
        private static List<History> _newHistoryList = new List<History>();
        /// <summary>
        /// Set by GenerateSessionString; stamped on each added entry and used as the filter in
        /// GetSessionSentenceHistoryList.
        /// </summary>
        public static String SessionString { get; set; }


        public static async Task<bool> Init(  )
        {
            // A non-empty list means Init has already run, so the database is read at most once
            // while entries exist.
            if (_newHistoryList.Count() > 0)
            {
                //already loaded
                return await Task.FromResult(true);
            }
            _rawHistoryList = await DatabaseManager.GetFromOpenDatabaseAsync<History>(DataBaseType.SAVE_DATA, "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.HISTORY));
            if (_rawHistoryList.Count() > 0)
            {
                //parse comma seperated lines into seperate lines with a shared HistoryId
                foreach(var history in _rawHistoryList)
                {
                    // A row holding several newline-separated sentences is expanded into one entry
                    // per line, all with the row's HistoryId.
                    if(history.Sentence.Contains(("\n")))
                    {
                        //split the strings...
                        var sentences = history.Sentence;
                        var spokenTexts = history.SpokenText;
                        var id = history.HistoryId;
                        var sentencesArr = sentences.Split('\n');
                        var spokenTextsArr = spokenTexts.Split("\n");
                        //assign them to a new list object and add to the new list...
                        for (int i = 0; i < sentencesArr.Count();i++)
                        {
                            var aSentence = sentencesArr[i];
                            var aSpokenText = spokenTextsArr[i];
                            // Only HistoryId, Sentence and SpokenText are copied into each split
                            // entry.
                            var newHistory = new History()
                            {
                                HistoryId = id,
                                Sentence = aSentence,
                                SpokenText = aSpokenText
                            };
                            _newHistoryList.Add(newHistory);
                        }
                    }
                    else
                    {
                        _newHistoryList.Add(history);
                    }
                }
                //release items for garbage collection
                _rawHistoryList.Clear();
            }
            return await Task.FromResult(true);
        }

        public static List<History> GetSentenceHistoryList()
        {
            return _newHistoryList;
        }

        /// <summary>
        /// Builds a new list on each call by matching SessionString exactly.
        /// </summary>
        public static List<History> GetSessionSentenceHistoryList()
        {
            var sessionHistory = _newHistoryList.Where(h => h.SessionString == SessionString).ToList();
            return sessionHistory;
        }

        public static void AddSentenceToHistoryList(History newSentence)
        {
            // Every added entry gets HistoryId 1, the id GetSentenceHistoryQuery later uses in its
            // WHERE clause.
            newSentence.HistoryId = 1;
            newSentence.SessionString = SessionString;
            // The check is for equality, so once the list is full each insert drops the oldest
            // (last) entry. With a cap of 3 and entries C, B, A, adding D gives D, C, B.
            if(_newHistoryList.Count == MainConfig.MaxRecenSentenceHistory)
            {
                //remove one from the end and add in the new one - over the top semantics chucks it away - it is gone forever..
                _newHistoryList.RemoveAt(_newHistoryList.Count - 1);
                _newHistoryList.Insert(0, newSentence);
            }
            else
            {
                _newHistoryList.Insert(0, newSentence);
            }
        }

        public static DatabaseQuery GetSentenceHistoryQuery()
        {
            // Needs at least one entry, because indexing an empty list throws.
            var historyId = _newHistoryList[0].HistoryId.ToString();
            var newLinesSentenceBuilder = new StringBuilder();
            var newLinesSpokenTextBuilder = new StringBuilder();
            for(int i=0; i<_newHistoryList.Count(); ++i)
            {
                newLinesSentenceBuilder = newLinesSentenceBuilder.AppendLine(_newHistoryList[i].Sentence);
                newLinesSpokenTextBuilder = newLinesSpokenTextBuilder.AppendLine(_newHistoryList[i].SpokenText);
            }
            //remove extra last line
            newLinesSentenceBuilder.Remove(newLinesSentenceBuilder.Length - 1, 1);
            // Removes the last character of each builder, the end of the line break written by the
            // final AppendLine, so the stored text matches the newline-joined form Init splits.
            newLinesSpokenTextBuilder.Remove(newLinesSpokenTextBuilder.Length - 1, 1);

            
            // The values are passed as arguments in the same order as the three placeholders.
            var query = "UPDATE "+DatabaseManager.GetDbTableName(DbTable.HISTORY)+" SET Sentence = ?, SpokenText = ? WHERE HistoryId = ?";
            
            var args = new string[]
            {
                newLinesSentenceBuilder.ToString(),
                newLinesSpokenTextBuilder.ToString(),
                historyId
            };
            return new DatabaseQuery
            {
                Query = query,
                Args = args
            };
            
        }

        public static void GenerateSessionString()
        {
            var length = 10;

            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            char ch;
            for (int i = 0; i < length; i++)
            {
                // Floor of 25 times a value in [0, 1) gives 0 to 24, and adding 65 gives an
                // uppercase letter; for example 0.5 gives 12 and 77, which is 'M'.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(25 * random.NextDouble())) + 65);
                builder.Append(ch);
            }

            SessionString = builder.ToString();
        }

    }
}
