/*
 * Loads a unit's grammar tutorial from the content database and splits it into pages. CreateAsync
 * keeps the last instance in static fields and returns it while the unit key and the effective
 * translation flag stay the same. Otherwise it builds a new instance, whose InitializeAsync fills
 * two shared static StringBuilders with SQL for cells and spans, runs both queries, groups the
 * cells into items with MergeDataCellsIntoDataItems, then calls LoadIntoPages. Callers read the
 * result by box type with GetTutorialData or by 1-based page with GetTutorialDataByPage. A
 * non-null debug dump key switches the class to querying many units at once and grouping pages by
 * tutorial only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Models;
using DraneRex.Shared.Config;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously

namespace DraneRex.Shared.ContentData
{
	public class TutorialDataManager
	{
		/// <summary>
		/// Copied from the debug config on every CreateAsync. Null is normal mode; "ALL", "COURSE"
		/// or a ';' list of chapter keys choose which units are dumped.
		/// </summary>
		private static string DumpTutorialData = null;
		/// <summary>
		/// Together with lastTranslationPreference, this is the cache key that CreateAsync checks
		/// before reusing lastInstance.
		/// </summary>
		private static string lastDatabaseSearchKey = String.Empty;
        private static bool lastTranslationPreference = true;

		public static bool DataIsNew = false; // indicates whether or not TutDataManager created a new Tutorial (as opposed to returning the cached last one)
		public List<TextSpan> TutorialDataSpans { get; set; }
		public int PageCount { get; set; }
		public List<TutorialDataItem> TutorialContentList { get; set; }
		/// <summary>
		/// Filled once by LoadIntoPages. Each inner list is one page, and GetTutorialDataByPage
		/// indexes into it.
		/// </summary>
		private List<List<TutorialDataItem>> tutPagesList { get; set; }

		public TutorialBoxType? ContentType = null; // if set can be requested in one of the 2 specialized forms (ie: HINTS_BOX or SUMMARY_BOX)

		/// <summary>
		/// Shared by all instances. InitializeAsync clears both builders before building, so each
		/// query holds only one call's text.
		/// </summary>
		static StringBuilder queryBuilder = new StringBuilder(128);
		static StringBuilder spanQueryBuilder = new StringBuilder(128);
		/// <summary>
		/// Both fragments close the per-id group opened by pageKey or orPageKey: the first excludes
		/// hints boxes from main tutorials, the second keeps only hints and summary boxes for the
		/// hints tutorial.
		/// </summary>
		static string withoutHints = "' And BoxType <> '" + ((int)TutorialBoxType.HINTS_BOX).ToString() + "')";
		static string withHints = "' And (BoxType = '" + ((int)TutorialBoxType.HINTS_BOX).ToString() + "' Or BoxType = '" + ((int)TutorialBoxType.SUMMARY_BOX).ToString() + "' ))";

		private const string grammarTutDataQuery = "Select * From [GRAMMAR_TUTORIAL_DATA] Where (";
		private const string grammarTutSpanQuery = "Select * From [GRAMMAR_TUTORIAL_SPANS] Where (TutId = '";
        private const string pageKey = "(TutId = '";
		private const string orPageKey = " Or (TutId = '";
        private const string orJoin = " Or ";
		/// <summary>
		/// Joins later ids in the span query. In dump mode it also adds a unit's hints id to the
		/// data query, so rows of those hints tutorials are not filtered by box type.
		/// </summary>
		private const string orSpanUnit = " Or TutId = '";

        private UnitData unitData;

        private static TutorialDataManager lastInstance;

        /// <summary>
        /// Returns the cached instance and sets DataIsNew to false when the key matches. The
        /// translation flag is true only when grammar translations are supported and the user
        /// setting is on, so switching either one forces a reload of the same unit.
        /// </summary>
        public static async Task<TutorialDataManager> CreateAsync(UnitData uData)
		{
            DumpTutorialData = DraneRex.Shared.Config.MainConfig.Debug.DumpTutorialDataKeys;
            bool _IsSupportsGrammarTranslations = TranslationsManager.SupportsGrammarTranslations
								  && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations);

            if (lastDatabaseSearchKey == uData.UnitKey && lastInstance != null && lastTranslationPreference == _IsSupportsGrammarTranslations)
            {
                DataIsNew = false;
                return lastInstance;
            }

            DataIsNew = true;
            lastInstance = new TutorialDataManager(uData);
            await lastInstance.InitializeAsync(uData);

            lastDatabaseSearchKey = uData.UnitKey;
            lastTranslationPreference = _IsSupportsGrammarTranslations;
            return lastInstance;
        }

		public TutorialDataManager(UnitData unitData)
		{
			this.unitData = unitData;
		}

		/// <summary>
		/// "ALL" takes every unit with a positive id. "COURSE" takes units whose chapter is in
		/// MenuManager.GetChapterList(0). Any other value is split on ';' into chapter keys, so
		/// "A;B" takes units in chapters keyed A or B. With a null key, no unit is included.
		/// </summary>
		private bool _IsIncludeUnitInTutorialDump(Unit u)
		{
			if (DumpTutorialData == "ALL")
			{
				if (u.UnitId <= 0) return false;
				return true;
			}
			else if (DumpTutorialData == "COURSE")
			{
				List<Chapter> chapterList = MenuManager.GetChapterList(0);
				if (u.ChapterId <= 0 || chapterList.FindIndex(x => x.ChapterId == u.ChapterId) < 0) return false;
				return true;
			}
			else if (DumpTutorialData != null)
			{
				List<string> chapterKeys = new List<string>(StringHelper.TokenSplit(DumpTutorialData, ';'));
				if (u.ChapterId <= 0 || !chapterKeys.Contains(MenuManager.GetChapter(u.ChapterId).ChapterKey)) return false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The data query always gets its text in dump mode. In normal mode it is built only when
		/// the unit has a main tutorial. Every outcome ends in LoadIntoPages, so PageCount and the
		/// pages are set before CreateAsync returns.
		/// </summary>
		private async Task<bool> InitializeAsync(UnitData uData)
		{
			unitData = uData;
			ReadOnlyMemory<char>[] mainTutIds = null;
            string singleMainTutId = null;
            int? hintsTutId = null;

            hintsTutId = null;

            queryBuilder.Clear();
			spanQueryBuilder.Clear();
			string queryContent;
            
			// Just going to dump every item we can find for testing purposes

            if (DumpTutorialData != null)
            {
                queryBuilder.Append("Select * From [GRAMMAR_TUTORIAL_DATA] Where");
				// The span query gets no Where clause in dump mode. Every span row is loaded, and
				// MergeDataCellsIntoDataItems matches spans to cells by TutId and CellId.
				spanQueryBuilder.Append("Select * From [GRAMMAR_TUTORIAL_SPANS]");

				if (MainConfig.Debug.DumpTutorialContentType.HasValue)
				{
					queryBuilder.Append(" BoxType = '" + ((int)MainConfig.Debug.DumpTutorialContentType.Value).ToString() + "' And");
				}

				queryBuilder.Append(" (");

                List<Unit> uDataList = MenuManager.FullUnitList.FindAll(x => _IsIncludeUnitInTutorialDump(x));

                int unitCounter = 0;

                for (int u = 0; u < uDataList.Count; u++)
                {
                    int unitId = uDataList[u].UnitId;
                    // Passing false reads the unit without replacing UnitDataManager's cached
                    // unit.
                    UnitData unitData = await UnitDataManager.GetUnitDataAsync(unitId.ToString(), false);
                    
                    if (MainConfig.Debug.DumpTutorialGameType.HasValue && unitData.GameLoop != MainConfig.Debug.DumpTutorialGameType) continue;

                    singleMainTutId = unitData.TutorialMain;
                    hintsTutId = unitData.TutorialHints;

                    // A unit with no main tutorial adds nothing to the query, not even its hints
                    // id, and does not advance unitCounter.
                    if (singleMainTutId == null) continue;
                    
                    string[] multiIds = singleMainTutId.Split(";");
                    for (int i = 0; i < multiIds.Length; i++)
                    {
                        // Only the very first id gets a leading space; every later id, within a
                        // unit or across units, is joined with " Or ". Quotes are doubled so an id
                        // cannot close the SQL string early.
                        queryBuilder.Append((unitCounter > 0 || i > 0 ? orJoin : " ") + "TutId = '" + multiIds[i].Replace("'", "''") + "'");
                    }

                    if (hintsTutId != null)
					{
                        queryBuilder.Append(orSpanUnit + hintsTutId + "'");
                    }

                    unitCounter++;
                }

                queryBuilder.Append(")");
				queryContent = queryBuilder.ToString();
            }
            else
            {
				singleMainTutId = unitData.TutorialMain;
                // Main ids are split on ';' and quotes are doubled. For example, "12;15" with
                // hints 40 gives ((TutId = '12' And BoxType <> 'h') Or (TutId = '15' And BoxType
                // <> 'h') Or (TutId = '40' And (BoxType = 'h' Or BoxType = 's'))), where h is the
                // hints box value and s the summary box value.
                if (unitData.TutorialHints.HasValue) hintsTutId = unitData.TutorialHints;

                // Without a main tutorial both builders stay empty. The query text then has length
                // zero and the content list becomes empty.
                if (singleMainTutId != null)
				{
					queryBuilder.Append(grammarTutDataQuery);
					spanQueryBuilder.Append(grammarTutSpanQuery);

					mainTutIds = StringHelper.TokenSplit(singleMainTutId.AsMemory(), ';');
					
					for (int i = 0; i < mainTutIds.Length; i++)
					{
						queryBuilder.Append(pageKey + mainTutIds[i].ToString().Replace("'", "''") + withoutHints);
						// The opening "(TutId = '" comes from grammarTutSpanQuery and later ones
						// from orSpanUnit. For example, "12;15" gives "(TutId = '12' Or TutId =
						// '15')".
						spanQueryBuilder.Append(mainTutIds[i].ToString().Replace("'", "''") + "'");
						if (i < mainTutIds.Length - 1)
						{
							queryBuilder.Append(orJoin);
							spanQueryBuilder.Append(orSpanUnit);
						}
					}

					if (hintsTutId != null)
					{
						queryBuilder.Append(orPageKey);
						// hintsTutId is an int, so it is appended without quote escaping.
						queryBuilder.Append(hintsTutId);
						queryBuilder.Append(withHints);

						spanQueryBuilder.Append(orSpanUnit);
						spanQueryBuilder.Append(hintsTutId + "'");
					}

					queryBuilder.Append(')');
					spanQueryBuilder.Append(')');
				}
            }

			queryContent = queryBuilder.ToString();

			string queryGrammarSpans = spanQueryBuilder.ToString();

			// Only normal mode with no main tutorial reaches the else branch; in dump mode the
			// builder always holds the select prefix.
			if (queryContent.Length > 0)
			{
				List<TutorialDataCell> TutorialDataCells = await DatabaseManager.GetFromOpenDatabaseAsync<TutorialDataCell>(DataBaseType.CONTENT_DATA, queryContent);
				List<TextSpan> TutorialDataSpans = await DatabaseManager.GetFromOpenDatabaseAsync<TextSpan>(DataBaseType.CONTENT_DATA, queryGrammarSpans);

				if (TutorialDataCells.Count > 0)
				{
					// In normal mode the main id list is passed in, so items sort by the position
					// of their tutorial in that list, not by numeric id.
					TutorialContentList = MergeDataCellsIntoDataItems(TutorialDataCells, TutorialDataSpans, DumpTutorialData != null ? null : singleMainTutId);
				}
				else
				{
					TutorialContentList = new List<TutorialDataItem>();
				}
				
				
			}
			else
			{
				TutorialContentList = new List<TutorialDataItem>();
			}

            // Provisional value: a new instance has no pages yet, so LoadIntoPages replaces this
            // with the real page count.
            PageCount = TutorialContentList.Count > 0 ? 1 : 0;

			lastDatabaseSearchKey = unitData.UnitKey;
			LoadIntoPages();
			return await Task.FromResult(true);
		}

		/// <summary>
		/// Groups cells that share a (tutorial, page, item) key into one TutorialDataItem. When
		/// tutRefTokenString is given, the tutorial part of the key is the index of the cell's
		/// TutId in that ';' list. With "15;12", cells of tutorial 15 get key 0 and cells of
		/// tutorial 12 get key 1, so 15 sorts first.
		/// </summary>
		public List<TutorialDataItem> MergeDataCellsIntoDataItems(List<TutorialDataCell> dataCells, List<TextSpan> spans, string tutRefTokenString = null)
		{
            // This method is messed up for 'dump all the data' purposes
           
            Dictionary < (int tutId, int pageId, int itemId), List<TutorialDataCell>> itemDict = new Dictionary<(int tutId, int pageId, int itemId), List<TutorialDataCell>>();

			for (int i = 0; i < dataCells.Count; i++)
			{
				TutorialDataCell cell = dataCells[i];
				(int tutId, int pageId, int itemId) key = (tutRefTokenString != null ? StringHelper.TokenIndexOf(tutRefTokenString, cell.TutId.ToString(), ';', 0) : cell.TutId, cell.PageId, cell.ItemId);
				// Each cell scans the whole span list, keeping spans with the same TutId and
				// CellId.
				cell.Spans = spans.FindAll(x => x.TutId == cell.TutId && x.CellId == cell.CellId);
				if (itemDict.ContainsKey(key))
				{
					itemDict[key].Add(cell);
				}
				else
				{
					itemDict.Add(key, new List<TutorialDataCell>() { cell });
				}
            }

            List<TutorialDataItem> finalList = new List<TutorialDataItem>( itemDict.Count );

			// Fill in the TutorialDataItems with the sorted collection, but sorted by (refTutId, pageId, itemId) as according to our tutorial mini-stack 
			if (DumpTutorialData != null)
			{
				// Dump mode builds items from the dictionary without sorting.
				foreach (KeyValuePair<(int tutId, int pageId, int itemId), List<TutorialDataCell>> kvPair in itemDict)
				{
					TutorialDataItem item = new TutorialDataItem(kvPair.Value);
					finalList.Add(item);
				}
			}
			else
			{
				// Sorted by list position, then page, then item, so LoadIntoPages meets pages in
				// tutorial order.
				foreach (KeyValuePair<(int tutId, int pageId, int itemId), List<TutorialDataCell>> kvPair in
					itemDict.OrderBy(x => x.Key.tutId).ThenBy(x => x.Key.pageId).ThenBy(x => x.Key.itemId))
				{
					TutorialDataItem item = new TutorialDataItem(kvPair.Value);
					finalList.Add(item);
				}
			}
			itemDict.Clear();
			return finalList;
		}

		/// <summary>
		/// With no type given, hints boxes and the hints tutorial's summary boxes are excluded
		/// except in dump mode, which returns everything. Summary and hints requests only return
		/// items from the unit's hints tutorial.
		/// </summary>
		public List<TutorialDataItem> GetTutorialData(TutorialBoxType? contentType = null)
		{
			if (TutorialContentList != null)
			{
				if ((contentType == null) && (DumpTutorialData != null)) return TutorialContentList;

				// Items of the hints tutorial are matched through unitData.TutorialHints. When
				// that is null, the equality is false, so no summary box is excluded and none is
				// returned for summary or hints requests.
				if (contentType == null) return TutorialContentList.FindAll(x => x.BoxType != TutorialBoxType.HINTS_BOX && !(x.BoxType == TutorialBoxType.SUMMARY_BOX && x.TutId == unitData.TutorialHints));
				if (contentType == TutorialBoxType.SUMMARY_BOX) return TutorialContentList.FindAll(x => x.BoxType == TutorialBoxType.SUMMARY_BOX && x.TutId == unitData.TutorialHints);
				if (contentType == TutorialBoxType.HINTS_BOX) return TutorialContentList.FindAll(x => x.BoxType == TutorialBoxType.HINTS_BOX && x.TutId == unitData.TutorialHints);
				// Any other box type returns the full list without filtering.
				return TutorialContentList;
			}
			return new List<TutorialDataItem>();
		}

		public List<TutorialDataItem> CreateDummyHintsData()
		{
			return TutorialDataItem.CreateDummyHintsData();
		}

		/// <summary>
		/// Runs only while tutPagesList is null. Later calls keep the pages built from the first
		/// list, even if TutorialContentList changes.
		/// </summary>
		public void LoadIntoPages()
		{
			if (tutPagesList == null)
			{
				tutPagesList = new List<List<TutorialDataItem>>();

				// Uses the unfiltered request, so pages never contain hints boxes or the hints
				// tutorial's summary boxes (except in dump mode).
				List<TutorialDataItem> sourceList = GetTutorialData();

				if (DumpTutorialData != null)
				{
					Dictionary<int, bool> seenTutIds = new Dictionary<int, bool>();

					foreach (TutorialDataItem item in sourceList)
					{
						if (!seenTutIds.ContainsKey(item.TutId))
						{
							seenTutIds.Add(item.TutId, true);
							// Dump mode makes one page per tutorial, in the order each TutId is
							// first seen.
							tutPagesList.Add(sourceList.FindAll(x => x.TutId == item.TutId));
						}
					}
				}
				else
				{
					Dictionary<(int tutId, int pageId), bool> seenPages = new Dictionary<(int tutId, int pageId), bool>();

					foreach (TutorialDataItem item in sourceList)
					{
						if (!seenPages.ContainsKey((item.TutId, item.PageId)))
						{
							seenPages.Add((item.TutId, item.PageId), true);
							// A page holds the items with the same (TutId, PageId). Items with
							// keys (12,1), (12,2), (15,1) give three pages in that order.
							tutPagesList.Add(sourceList.FindAll(x => x.TutId == item.TutId && x.PageId == item.PageId));
						}
					}

					foreach(List<TutorialDataItem> pageList in tutPagesList)
					{
						// Items within a page are put in ItemId order.
						pageList.Sort(delegate (TutorialDataItem x, TutorialDataItem y)
						{
							return x.ItemId.CompareTo(y.ItemId);
						});
					}
				}

				PageCount = tutPagesList.Count;
			}
		}

		/// <summary>
		/// Pages are numbered from 1, so page n returns tutPagesList[n - 1]. A request above the
		/// page count, or one made before pages exist, gets a new empty list.
		/// </summary>
		public List<TutorialDataItem> GetTutorialDataByPage( int page)
		{
			if (tutPagesList == null || tutPagesList.Count < page)
			{
				return new List<TutorialDataItem>();
			}

			return tutPagesList[page - 1];
		}
	}
}
