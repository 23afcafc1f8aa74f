/*
 * Lays out a multi-sentence gap-fill passage on a card. Each sentence's phrases are flattened into
 * one word list with a target entry per sentence, word-wrapped into lines, drawn as line bitmaps,
 * and overlaid with a word mask at each target. _SetSentences builds allWords and
 * correctIndexesInAllWords and calls _SetLineInfo, which may split a multi-word target at a wrap
 * and then shifts the target indexes and numberOfMasksPerSentence to match. _CreateLines turns the
 * lines into sprites and masks, reusing pooled ones, and _SetRectangle and _SetRoundRectangle size
 * the background to the line count. The constructor, Reset and SetWordCorrect all run this
 * sequence in the same order, and SetWordCorrect advances _currentQuestionIndex so answered
 * sentences show their real phrase and later ones a blank.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using System.Text;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Models;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.GameObjects
{
	public abstract class PassageBoxAbstract : Card, ISprite
	{
		/// <summary>
		/// Candidate lines of at most this many characters are assumed to fit and are not measured;
		/// together with the first two words never being measured, short lines skip MeasureText
		/// entirely.
		/// </summary>
		private const int _safeCharCountToFitInOneLine = 16;
		/// <summary>
		/// Index into QData.SentenceList of the sentence being asked; it reaches SentenceList.Count
		/// once every sentence is answered, and the per-sentence properties below index the list
		/// with it, so they hold only while IsPassageComplete is false.
		/// </summary>
		public int _currentQuestionIndex;
		protected List<TextRenderedAsBitmap> lineTextsList;
		protected List<CardWordMask> masksList;
		protected List<BitmapImage> abIcons;

		/// <summary>
		/// Every phrase token of every sentence in order; a sentence's target phrase is a single
		/// entry that may contain spaces, and _SetLineInfo can replace and insert entries when it
		/// splits a target at a line wrap.
		/// </summary>
		protected List<ReadOnlyMemory<char>> allWords;
		protected List<GapFillLineInfo> lines;
		/// <summary>
		/// Masks owned by each sentence, in sentence order: 1 each, plus 1 for every wrap that
		/// split that sentence's target; FirstMaskIndexByQuestionIndex and OnCountDownTimeOut read
		/// it.
		/// </summary>
		private List<int> numberOfMasksPerSentence;

		/// <summary>
		/// Position in allWords of each target entry, ascending; entry k is the word mask k stands
		/// for, and _SetLineInfo keeps it aligned after inserting split parts.
		/// </summary>
		protected List<int> correctIndexesInAllWords;
		protected SKRoundRect roundRect;
		protected SKRect destRect;

		/// <summary>
		/// Padding put on both sides of a blank target; _CreateWordMask leaves a trailing copy of
		/// it out when measuring where a mask ends.
		/// </summary>
		protected const string _blankPad = "  ";
		protected const string _defaultBlankInsert = "    ";

		public int CurrentTargetWordIndex
		{
			get
			{
				return _currentQuestionIndex;
			}
		}

		public override String SpokenTextValue
		{
			get
			{
				return QData.SentenceList[_currentQuestionIndex].SpokenTextValue;
			}
		}
		public String WrittenTextValue
		{
			get
			{
				return QData.SentenceList[_currentQuestionIndex].WrittenTextValue;
			}
		}

		public virtual History SentenceHistoryObject
		{
			get
			{
				return QData.SentenceList[_currentQuestionIndex].SentenceHistoryObject;
			}
		}
		public bool IsQuestion
		{
			get
			{
				// A line with no conversation role counts as a question.
				if (QData.SentenceList[_currentQuestionIndex].ConversationLine == ConversationLineType.NONE)
				{
					return true;
				}
				return false;
			}
		}

		public QuestionModelGrammarBatch QData { get => qData; set => qData = value; }

		protected float PosTextsY { get; set; }
		protected float LineGap { get; set; }
		protected float InitialBlankCardHeight { get; set; }

		/// <summary>
		/// Scratch buffers shared by every instance; _SetLineInfo clears each before use, so
		/// nothing in them outlives one call.
		/// </summary>
		private static StringBuilder lineTextBuilder = new StringBuilder(64);
		private static StringBuilder lineTextBuilderToAdd = new StringBuilder(64);
		private static StringBuilder lineTextBuilderToAddSub = new StringBuilder(64);
		private static StringBuilder lineTextBuilderShortLived = new StringBuilder(64);

		protected float _maskPadding;
		protected float _BoxTextPaddingX;


		protected abstract int _BoxLeftTextMarginFoAbBoxMultiplier { get; }
		protected QuestionModelGrammarBatch qData;

		protected List<TextRenderedAsBitmap> lineTextsPooled = new List<TextRenderedAsBitmap>();
		protected List<CardWordMask> masksPooled = new List<CardWordMask>();
		protected List<RoundRectangle> wordTargetCovers = new List<RoundRectangle>();
		protected List<RoundRectangle> wordTargetCoversPooled = new List<RoundRectangle>();

		protected abstract bool ForceCorrectWordInMask { get; }
		protected abstract bool IsDelayBitmapDisposalIfInvisible { get; }
		public abstract bool DrawBackground { get; set; }
		protected abstract bool UsesTargetWordCoverWithPageBackgroundColor { get; }
		protected abstract bool BlankTextInitiallyVisible { get; }
		protected abstract string BlankInsert { get; }
		protected abstract bool WrapWordMask { get; }
		protected abstract bool StartNewSentencesOnNewLine { get; }

		protected SKPaint lineTextFill;
		protected PaintAttributes lineTextOnePaintAttributesForMeasuring;
		protected bool isCurrentlyActive = true;

		public CardConfiguration CardConfig;
		/// <summary>
		/// Height of the measured text "WH", used to size the conversation icons and, with padding,
		/// the left margin reserved for them.
		/// </summary>
		private float _abTextBoxSize;
		private float BoxLeftTextMarginForAbIcon;
		/// <summary>
		/// Width available to line text: card width less horizontal padding on both sides and the
		/// icon margin.
		/// </summary>
		private float _maxLineWidth;

		public PassageBoxAbstract(CanvasProperties canvasProps, SprArgs args, CardConfiguration cardConfiguration, QuestionModelGrammarBatch qData, PassageBoxDimensionsConfig dims, bool IsCurrentlyActive = true) :
				base(canvasProps, args, ColorConfig.GetCardPaintAttributes(cardConfiguration))
		{
			// Capacities come from the sentence count and the space-separated token count of the
			// written texts; they are only starting sizes, and the lists still grow when splitting
			// adds entries.
			masksList = new List<CardWordMask>(qData.SentenceList.Count);
			numberOfMasksPerSentence = new List<int>(qData.SentenceList.Count);
			int totalCountWords = 0;
			for (int i = 0; i < qData.SentenceList.Count; i++)
			{
				totalCountWords += StringHelper.TokenCount(qData.SentenceList[i].WrittenTextValue, ' ');
			}
			abIcons = new List<BitmapImage>(qData.SentenceList.Count);
			allWords = new List<ReadOnlyMemory<char>>(totalCountWords);
			lines = new List<GapFillLineInfo>(qData.SentenceList.Count);
			lineTextsList = new List<TextRenderedAsBitmap>(qData.SentenceList.Count);
			correctIndexesInAllWords = new List<int>(qData.SentenceList.Count);
			lineTextsPooled = new List<TextRenderedAsBitmap>(qData.SentenceList.Count);
			masksPooled = new List<CardWordMask>(qData.SentenceList.Count);

			CardConfig = cardConfiguration;
			isCurrentlyActive = IsCurrentlyActive;

			InitialBlankCardHeight = dims.InitialBlankCardHeight;
			LineGap = dims.LineGap;
			PosTextsY = dims.PosTextsY;

			// Measuring paint and _maxLineWidth must be ready before _SetSentences, which measures
			// target phrases against _maxLineWidth and wraps lines with lineTextFill.
			lineTextOnePaintAttributesForMeasuring = CanvasProps.Font.GameMain;
			lineTextFill = lineTextOnePaintAttributesForMeasuring.Fill;

			_maskPadding = canvasProps.Dims.PADDING_SMASH_WORD_MASK;
			_BoxTextPaddingX = canvasProps.Dims.PADDING_PASSAGE_BOX_HORIZONTAL;
			SKRect abTextMeasurement = new SKRect();
			lineTextFill.MeasureText("WH", ref abTextMeasurement);
			_abTextBoxSize = abTextMeasurement.Height;
			// A zero multiplier reserves no margin; e.g. a multiplier of 1, a "WH" height of 30
			// and padding of 20 reserve 50.
			BoxLeftTextMarginForAbIcon = _BoxLeftTextMarginFoAbBoxMultiplier * (_abTextBoxSize + _BoxTextPaddingX);

			_maxLineWidth = W - (2 * _BoxTextPaddingX) - BoxLeftTextMarginForAbIcon;

			this.qData = qData;
			_currentQuestionIndex = 0;
			// Order matters: _SetSentences fills allWords and lines, _CreateLines turns them into
			// sprites, and _SetRectangle sets H and destRect before _SetRoundRectangle wraps
			// destRect.
			_SetSentences(_currentQuestionIndex);

			_CreateLines();
			destRect = _SetRectangle();
			roundRect = _SetRoundRectangle();
		}
		/// <summary>
		/// Reuses this instance for a new batch. It stays hidden while lines and masks are rebuilt,
		/// recomputes paddings and line width but keeps BoxLeftTextMarginForAbIcon and
		/// _abTextBoxSize from the constructor, and returns itself.
		/// </summary>
		public PassageBoxAbstract Reset(CanvasProperties canvasProps, SprArgs args, CardConfiguration cardConfiguration, QuestionModelGrammarBatch qData, bool IsCurrentlyActive = true)
		{
			Reset(canvasProps, args, PaintProperties.ResetCardPaintAttributes(cardConfiguration));

			numberOfMasksPerSentence.Clear();

			CardConfig = cardConfiguration;
			isCurrentlyActive = IsCurrentlyActive;

			IsVisible = false;

			_maskPadding = canvasProps.Dims.PADDING_SMASH_WORD_MASK;
			_BoxTextPaddingX = canvasProps.Dims.PADDING_PASSAGE_BOX_HORIZONTAL;
			_maxLineWidth = W - (2 * _BoxTextPaddingX) - BoxLeftTextMarginForAbIcon;

			lineTextOnePaintAttributesForMeasuring.SetAsDefaultValues();

			lineTextFill = lineTextOnePaintAttributesForMeasuring.Fill;

			this.qData = qData;
			_currentQuestionIndex = 0;
			_SetSentences(_currentQuestionIndex);

			_CreateLines();
			destRect = _SetRectangle();
			roundRect = _SetRoundRectangle();
			IsVisible = true;
			return this;
		}

		/// <summary>
		/// Greedily packs allWords into lines no wider than _maxLineWidth. The first target index
		/// is read up front, so the target list must not be empty. For each target reached, the
		/// line text up to and including it goes into LeftSubstringList, which later places that
		/// target's mask. allWords and the target list are edited in place, and
		/// numberOfMasksPerSentence is rebuilt starting at 1 for sentence 0.
		/// </summary>
		protected List<GapFillLineInfo> _SetLineInfo(List<GapFillLineInfo> lines, List<ReadOnlyMemory<char>> allWords, List<int> wordIndexesInAllWordsOfTargets)
		{
			lines.Clear();
			numberOfMasksPerSentence.Clear();
			numberOfMasksPerSentence.Add(1);
			GapFillLineInfo lineInfo = new GapFillLineInfo();
			int conversationSentenceIndex = 0;
			int targetListIndex = 0;
			// allWords index of the next target still to be reached; targets are visited in
			// ascending order.
			int lastWordIndexOfTarget = wordIndexesInAllWordsOfTargets[targetListIndex];
			int indexOfAllWords = 0;


			lineTextBuilder.Clear();

			if (StartNewSentencesOnNewLine)
			{
				lineInfo.Icon = "ic_tut_conversation_a";
			}
			while (indexOfAllWords < allWords.Count)
			{
				ReadOnlyMemory<char> word = allWords[indexOfAllWords];

				lineTextBuilderToAdd.Clear();
				// No space goes before a line's first word or before a word starting with a comma
				// or apostrophe, so "don" followed by "'t" stays joined.
				if (lineTextBuilder.Length > 0)
				{
					if (word.Span[0] != ',')
					{
						if (word.Span[0] != '\'')
						{
							lineTextBuilderToAdd.Append(' ');
						}
					}
				}
				lineTextBuilderToAdd.Append(word);
				lineTextBuilderShortLived.Clear();
				lineTextBuilderShortLived.Append(lineTextBuilder);
				lineTextBuilderShortLived.Append(lineTextBuilderToAdd);
				// A following '?' or apostrophe-led token is measured with this word, so the word
				// moves to the next line when it would not fit together with that trailing token.
				if (indexOfAllWords + 1 < allWords.Count)
				{
					if (allWords[indexOfAllWords + 1].Span[0] == '?' || allWords[indexOfAllWords + 1].Span[0] == '\'')
					{
						lineTextBuilderShortLived.Append(allWords[indexOfAllWords + 1]);
					}
				}
				float lineTextWidth = 0;
				// Width stays 0, meaning the word fits, for the first two words and for candidates
				// of 16 characters or fewer; e.g. "The cat sat" is never measured.
				if (indexOfAllWords>1&&lineTextBuilderShortLived.Length> _safeCharCountToFitInOneLine)
				{
					lineTextWidth=
					lineTextFill.MeasureText(lineTextBuilderShortLived.ToString());
				}

				bool wasSplitWordLeftApart = false;
				bool wasSplitAdded = false;

				// Words starting with ',' or '.' stay on the current line even when they overflow.
				if (lineTextWidth > _maxLineWidth)
				{
					if (word.Span[0] != ',')
					{
						if (word.Span[0] != '.')
						{
							wasSplitWordLeftApart = true;
							if (WrapWordMask)
							{
								// Only a multi-word target is split: its tokens are added one at a
								// time until the line overflows.
								if (indexOfAllWords == lastWordIndexOfTarget && StringHelper.IndexOf(StringHelper.Trim(word), ' ') > 0)
								{
									ReadOnlyMemory<char>[] wordSplit = StringHelper.TokenSplit(StringHelper.Trim(word), ' ');
									lineTextBuilderToAddSub.Clear();
									string wordsAddedSoFar = "";
									for (int i = 0; i < wordSplit.Length; i++)
									{
										ReadOnlyMemory<char> token = wordSplit[i];
										if (lineTextBuilder.Length > 0)
										{
											if (token.Span[0] != ',')
											{
												if (token.Span[0] != '\'')
												{
													lineTextBuilderToAddSub.Append(' ');
												}
											}
										}
										lineTextBuilderToAddSub.Append(token);
										lineTextBuilderShortLived.Clear();
										lineTextBuilderShortLived.Append(lineTextBuilder);
										lineTextBuilderShortLived.Append(lineTextBuilderToAddSub);
										if (i + 1 < wordSplit.Length)
										{
											if (wordSplit[i + 1].Span[0] == '?' || wordSplit[i + 1].Span[0] == '\'')
											{
												lineTextBuilderShortLived.Append(wordSplit[i + 1]);
											}
										}
										lineTextWidth = lineTextFill.MeasureText(lineTextBuilderShortLived.ToString());
										if (lineTextWidth > (W - (2 * _BoxTextPaddingX) - BoxLeftTextMarginForAbIcon))
										{
											if (wordSplit[i].Span[0] != ',')
											{
												if (wordSplit[i].Span[0] != '.')
												{
													// If even the first token overflows there is nothing
													// to keep, so the whole target moves to the next
													// line through wasSplitWordLeftApart.
													if (i == 0)
													{
														break;
													}
													// The tokens that fit replace the target entry and
													// the rest become a new target entry right after it.
													// E.g. for "has been eaten" where only "has been"
													// fits, allWords gets "has been" then "eaten", the
													// new index is inserted after the current target,
													// later indexes each grow by 1, and this sentence's
													// mask count becomes 2.
													lineTextBuilderToAdd.Clear();
													lineTextBuilderToAdd.Append(wordsAddedSoFar);
													allWords[indexOfAllWords] = lineTextBuilderToAdd.ToString().Trim().AsMemory();
													// Clearing wasSplitWordLeftApart keeps the first
													// part on the current line; the remainder is met as
													// the next word and wrapped then.
													wasSplitWordLeftApart = false;
													lineTextBuilderShortLived.Clear();
													for (int j = i; j < wordSplit.Length; j++)
													{
														lineTextBuilderShortLived.Append(wordSplit[j]);
														if (j != wordSplit.Length)
														{
															lineTextBuilderShortLived.Append(' ');
														}
													}
													allWords.Insert(indexOfAllWords + 1, lineTextBuilderShortLived.ToString().Trim().AsMemory());
													wordIndexesInAllWordsOfTargets.Insert(targetListIndex + 1, indexOfAllWords + 1);
													if (wordIndexesInAllWordsOfTargets.Count > targetListIndex + 2)
													{
														for (int j = targetListIndex + 2; j < wordIndexesInAllWordsOfTargets.Count; j++)
														{
															wordIndexesInAllWordsOfTargets[j] = wordIndexesInAllWordsOfTargets[j] + 1;
														}
													}
													wasSplitAdded = true;

													numberOfMasksPerSentence[conversationSentenceIndex] = numberOfMasksPerSentence[conversationSentenceIndex] + 1;
													break;
												}
											}
										}
										wordsAddedSoFar = lineTextBuilderToAddSub.ToString();
									}
								}
							}
							// Closes the current line and starts the word on a fresh one, using
							// the stored word itself so no leading space is carried over.
							if (wasSplitWordLeftApart)
							{
								lineInfo.LineText = lineTextBuilder.ToString();
								lineTextBuilder.Clear();
								lines.Add(lineInfo);
								lineInfo = new GapFillLineInfo();

								lineTextBuilderToAdd.Clear();

								lineTextBuilderToAdd.Append(allWords[indexOfAllWords]);
							}
						}
					}
				}
				lineTextBuilder.Append(lineTextBuilderToAdd);

				bool isThatEndedBySomeDot = false;
				bool isThatEndedBySomeInterrog = false;
				// At a target, the line so far becomes its left substring; whether the sentence's
				// target phrase holds '.' or '?' decides a sentence break below.
				if (indexOfAllWords == lastWordIndexOfTarget)
				{
					lineInfo.ContainsTheTarget = true;
					lineInfo.LeftSubstringList.Add(lineTextBuilder.ToString());

					QuestionModelGrammar qd = qData.SentenceList[conversationSentenceIndex];
					if (qd.TargetPhraseAsWritten().IndexOf('.') >= 0)
					{
						isThatEndedBySomeDot = true;
					}
					else if (qd.TargetPhraseAsWritten().IndexOf('?') >= 0)
					{
						isThatEndedBySomeInterrog = true;
					}

					// A split remainder belongs to the same sentence, so the sentence counter
					// advances only on a target that was not split, and the next sentence starts
					// with 1 mask.
					if (!wasSplitAdded)
					{
						conversationSentenceIndex++;
						if (conversationSentenceIndex < qData.SentenceList.Count)
						{
							numberOfMasksPerSentence.Add(1);
						}
					}
					targetListIndex++;
					// After the last target the index stays put; indexOfAllWords has already
					// passed it, so it never matches again.
					lastWordIndexOfTarget = targetListIndex < wordIndexesInAllWordsOfTargets.Count ? wordIndexesInAllWordsOfTargets[targetListIndex] : lastWordIndexOfTarget;
				}

				if (StartNewSentencesOnNewLine)
				{
					// With one sentence per line, a word or target holding '.' or '?' ends the
					// line unless it is the last word; the new line gets the _b icon after a
					// question mark and the _a icon otherwise.
					if ((StringHelper.IndexOf(lineTextBuilderToAdd, '.') >= 0 || StringHelper.IndexOf(lineTextBuilderToAdd, '?') >= 0 || isThatEndedBySomeDot || isThatEndedBySomeInterrog) && indexOfAllWords < allWords.Count-1)
					{
						lineInfo.LineText = lineTextBuilder.ToString();
						lineTextBuilder.Clear();
						lines.Add(lineInfo);
						lineInfo = new GapFillLineInfo();
						lineInfo.Icon = StringHelper.IndexOf(lineTextBuilderToAdd, '?') >= 0|| isThatEndedBySomeInterrog ? "ic_tut_conversation_b" : "ic_tut_conversation_a";
					}
				}

				indexOfAllWords++;
			}
			// The last, unfinished line is always added.
			lineInfo.LineText = lineTextBuilder.ToString();
			lineTextBuilder.Clear();
			lines.Add(lineInfo);
			return lines;
		}

		/// <summary>
		/// Rebuilds allWords from each sentence's phrases in sentence order. Non-target phrases are
		/// split into space-separated tokens. The phrase at CorrectOptionIndex adds one target
		/// index and, unless split below, one entry: written out when the sentence is already
		/// answered or ForceCorrectWordInMask is set, else _blankPad + BlankInsert + _blankPad.
		/// E.g. with index 1, sentence 0 shows its answer and later sentences show blanks.
		/// </summary>
		protected List<ReadOnlyMemory<char>> _SetSentences(int currentQuestionIndex)
		{
			allWords.Clear();
			correctIndexesInAllWords.Clear();
			for (int q = 0; q < qData.SentenceList.Count; q++)
			{
				QuestionModelGrammar question = qData.SentenceList[q];
				for (int i = 0; i < question.CountCorrectPhrases; i++)
				{
					ReadOnlyMemory<char> correctPhraseTmp = question.CorrectPhraseAsWrittenAt(i).AsMemory();
					if (i != question.CorrectOptionIndex)
					{
						for (int j = 0, cnt = StringHelper.TokenCount(correctPhraseTmp, ' '); j < cnt; j++)
						{
							allWords.Add(StringHelper.TokenAt(correctPhraseTmp, ' ', j));
						}
					}
					else
					{
						bool correctPhraseSplit = false;
						// When WrapWordMask and ForceCorrectWordInMask both hold and the correct
						// phrase is too wide for one line, it is added token by token and its
						// target index points at the first token.
						if (WrapWordMask && ForceCorrectWordInMask && lineTextFill.MeasureText(correctPhraseTmp.ToString()) > _maxLineWidth)
						{
							correctPhraseSplit = true;
							correctIndexesInAllWords.Add(allWords.Count);
							for (int j = 0, cnt = StringHelper.TokenCount(correctPhraseTmp, ' '); j < cnt; j++)
							{
								allWords.Add(StringHelper.TokenAt(correctPhraseTmp, ' ', j));
							}
						}
						if (!correctPhraseSplit)
						{
							correctIndexesInAllWords.Add(allWords.Count);
							allWords.Add(q < currentQuestionIndex || this.ForceCorrectWordInMask ? correctPhraseTmp : (_blankPad + this.BlankInsert + _blankPad).AsMemory());
						}
					}
				}
			}
			// Wrapping runs here, so lines is rebuilt every time the words are.
			lines = _SetLineInfo(lines, allWords, correctIndexesInAllWords);
			return allWords;
		}

		/// <summary>
		/// Returns an empty string when index is past the last line or there are no lines.
		/// </summary>
		public string LineByIndex(int index)
		{
			if (index < lines.Count && lines.Count > 0)
			{
				return lines[index].LineText;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Turns lines into one bitmap sprite per line, stacked vertically, and one mask per
		/// recorded left substring, numbered in order so mask k matches
		/// correctIndexesInAllWords[k]. Line sprites come from lineTextsPooled before new ones are
		/// made, and masks beyond the count used are pooled afterwards.
		/// </summary>
		protected void _CreateLines()
		{
			int maskIndex = FirstMaskIndexByQuestionIndex(_currentQuestionIndex), prevMaskIndex = FirstMaskIndexByQuestionIndex(_currentQuestionIndex - 1);
			int lineIndex = 0, maskCount = 0;
			GameObjectHelper.PoolSpriteList<TextRenderedAsBitmap>(lineTextsList, lineTextsPooled, lineIndex);
			GameObjectHelper.PoolSpriteList<RoundRectangle>(wordTargetCovers, wordTargetCoversPooled, 0);
			for (int lineListIndex = lineIndex; lineListIndex < lines.Count; lineListIndex++)
			{
				GapFillLineInfo lineInfo = lines[lineListIndex];
				// Paint comes from the last pooled line sprite, reset to defaults, when one
				// exists; otherwise the first line uses the measuring attributes and later lines
				// the main game font.
				PaintAttributes attribs = lineTextsPooled.Count == 0 ? (lineListIndex == 0 ? lineTextOnePaintAttributesForMeasuring.SetAsDefaultValues() : CanvasProps.Font.GameMain) : lineTextsPooled[lineTextsPooled.Count - 1].TextPaintProperties.SetAsDefaultValues();
				
				SKPaint paint = attribs.Fill;
				float lineTextWidth = paint.MeasureText(lineInfo.LineText);
				SprArgs lineTextSpArgs = new SprArgs()
				{
					X = (_BoxTextPaddingX + BoxLeftTextMarginForAbIcon),
					Y = (lineListIndex * paint.TextSize + PosTextsY + lineListIndex * LineGap),
					W = lineTextWidth,
					H = paint.TextSize
				};

				TextRenderedAsBitmap lineText;
				if (lineTextsPooled.Count == 0)
				{
					lineText = new TextRenderedAsBitmap(lineTextSpArgs, attribs, lineInfo.LineText, IsDelayBitmapDisposalIfInvisible);
				}
				else
				{
					lineText = lineTextsPooled[lineTextsPooled.Count - 1];
					lineTextsPooled.RemoveAt(lineTextsPooled.Count - 1);
					lineText.Reset(lineTextSpArgs, attribs, lineInfo.LineText, IsDelayBitmapDisposalIfInvisible);
				}

				lineText.IsVisible = true;
				// Inactive passages draw text at 5% brightness until SetCurrent restores it.
				if (!isCurrentlyActive)
				{
					lineText.Brightness = (.05f);
				}
				AddChild(lineText);
				lineTextsList.Add(lineText);

				for (int i = 0; i < lineInfo.LeftSubstringList.Count; i++)
				{
					// maskCount is the running mask number across the passage and maskIndex the
					// current sentence's first mask; GetMaskColorMode compares the two.
					_CreateWordMask(lineText, paint, maskCount, maskIndex, lineInfo.LeftSubstringList[i]);
					maskCount++;
				}
			}

			if (maskCount < masksList.Count)
			{
				GameObjectHelper.PoolSpriteList(masksList, masksPooled, maskCount);
			}
			GameObjectHelper.DestroySpriteList(abIcons);

			// Icons are placed for each line that carries one, at a height stepped by
			// FONT_HEIGHT_MAIN_GAME rather than the paint's text size.
			if (StartNewSentencesOnNewLine)
			{
				int abIconCount = 0;
				for (int i = 0; i < lines.Count; i++)
				{
					GapFillLineInfo lineInfo = lines[i];
					if (lineInfo.Icon != null)
					{
						if (abIcons.Count > abIconCount)
						{
							abIcons[abIconCount].Y = PosTextsY + i * (LineGap + CanvasProps.Dims.FONT_HEIGHT_MAIN_GAME);
						}
						else
						{

							BitmapImage abIcon = new BitmapImage(new SprArgs() { X = BoxLeftTextMarginForAbIcon, Y = PosTextsY + i * (LineGap + CanvasProps.Dims.FONT_HEIGHT_MAIN_GAME), H = _abTextBoxSize, AnchorX = 1, AnchorY = 1 }, lineInfo.Icon);
							AddChild(abIcon);
							abIcons.Add(abIcon);
						}
						abIcons[abIconCount].IsVisible = true;
						abIconCount++;
					}
				}
			}
		}

		/// <summary>
		/// Masks before the target mask, or every mask once the passage is complete or
		/// setAllCorrect is set, are CORRECT; the target mask takes CardConfig's mode and later
		/// ones are UNFOCUSED. E.g. with target 2, masks 0 and 1 are correct and 3 onward
		/// unfocused.
		/// </summary>
		private CardColorMode GetMaskColorMode(int maskIndex, int targetWordMaskIndex, bool setAllCorrect = false)
		{
			if ((maskIndex < targetWordMaskIndex || _currentQuestionIndex >= qData.SentenceList.Count || setAllCorrect))
			{
				return CardColorMode.CORRECT;
			}
			if (maskIndex == targetWordMaskIndex)
			{
				return CardConfig.ColorMode;
			}
			else
			{
				return CardColorMode.UNFOCUSED;
			}
		}

		/// <summary>
		/// Configures mask maskIndex, reusing masksList[maskIndex], then a pooled mask, then a new
		/// one. Its right edge is the line's X plus the width of leftString, the line text up to
		/// the target, so the mask sits over the target's place.
		/// </summary>
		protected virtual void _CreateWordMask(TextRenderedAsBitmap lineText, SKPaint lineTextPaint, int maskIndex, int targetWordMaskIndex, string leftString, bool setAllCorrect = false)
		{
			CardConfiguration cardConfigMask;
			GrammarWordBoxType grammarBoxType;
			string boxString;
			bool isMaskCorrect = false;
			bool maskTextVisibility = false;
			bool sendToBack = false;
			bool useTargetCardPageBackgroundColor = false;

			SprArgs spArgsBox = new SprArgs() { W = CanvasProps.Dims.CARD_WIDTH_MIN_VOCAB, H = InitialBlankCardHeight, X = 0, Y = 0, AnchorX = 1, AnchorY = 1, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, Radius = CanvasProps.Dims.RADIUS_SMASH_MASK };

			CardColorMode maskColorMode = GetMaskColorMode(maskIndex, targetWordMaskIndex, setAllCorrect);
			// An answered target's real word is already in the line bitmap, so its mask gets zero
			// width and hidden text and is sent to the back.
			if (maskColorMode == CardColorMode.CORRECT)
			{
				cardConfigMask = new CardConfiguration(CardColorMode.CORRECT);
				grammarBoxType = GrammarWordBoxType.MASK;
				boxString = allWords[correctIndexesInAllWords[maskIndex]].ToString();
				isMaskCorrect = true;
				maskTextVisibility = false;
				spArgsBox.W = 0;
				spArgsBox.H = CanvasProps.Dims.CARD_HEIGHT_PASSAGE;
				sendToBack = true;
			}
			else if (maskColorMode == CardColorMode.UNFOCUSED)
			{
				cardConfigMask = new CardConfiguration(CardColorMode.UNFOCUSED);
				grammarBoxType = GrammarWordBoxType.MIN_WIDTH;
				boxString = this.BlankInsert;
				maskTextVisibility = this.BlankTextInitiallyVisible;
			}
			else
			{
				cardConfigMask = this.CardConfig;
				grammarBoxType = GrammarWordBoxType.MIN_WIDTH;
				boxString = this.BlankInsert;
				maskTextVisibility = this.BlankTextInitiallyVisible;
				// The focused target may also get a cover in the panel background colour, copying
				// the mask's size, position and radius, brought to the front.
				if (this.UsesTargetWordCoverWithPageBackgroundColor)
				{
					useTargetCardPageBackgroundColor = true;
				}
			}
			CardWordMask mask;
			if (masksList.Count > maskIndex)
			{
				mask = masksList[maskIndex];
				mask.Reset(CanvasProps, spArgsBox, boxString, boxString, cardConfigMask, grammarBoxType, maskIndex, isMaskCorrect);
			}
			else if (masksPooled.Count > 0)
			{
				mask = masksPooled[masksPooled.Count - 1];
				mask.Reset(CanvasProps, spArgsBox, boxString, boxString, cardConfigMask, grammarBoxType, maskIndex, isMaskCorrect);
				masksList.Add(mask);

				masksPooled.RemoveAt(masksPooled.Count - 1);
				AddChild(mask);
			}
			else
			{
				mask = new CardWordMask(CanvasProps, spArgsBox, boxString, boxString, cardConfigMask, grammarBoxType, maskIndex, isMaskCorrect);
				masksList.Add(mask);
				AddChild(mask);
			}
			mask.BaselineY = lineText.Y;
			mask.IsVisible = true;
			mask.IsTextVisible = maskTextVisibility;
			// A blank target's left string ends with _blankPad, which is left out of the edge;
			// e.g. a left string ending "word  " is measured as ending "word".
			if (leftString.Length > _blankPad.Length && leftString.Substring(leftString.Length - _blankPad.Length, _blankPad.Length) == _blankPad)
			{
				mask.RightTextEdgeX = lineText.X + lineTextPaint.MeasureText(leftString.Substring(0, leftString.Length - _blankPad.Length));
			}
			else
			{
				mask.RightTextEdgeX = lineText.X + lineTextPaint.MeasureText(leftString);
			}
			if (useTargetCardPageBackgroundColor == true)
			{
				SprArgs spargsWordCover = new SprArgs()
				{
					W = mask.W,
					H = mask.H,
					X = mask.X,
					Y = mask.Y,
					AnchorX = 1,
					AnchorY = 1,
					ScaleAnchorX = 0.5f,
					ScaleAnchorY = 0.5f,
					Radius = mask.Radius
				};
				RoundRectangle targetWordCoverBox;
				if (wordTargetCoversPooled.Count > 0)
				{
					targetWordCoverBox = wordTargetCoversPooled[wordTargetCoversPooled.Count - 1];
					targetWordCoverBox.Reset(spargsWordCover, targetWordCoverBox.PaintProperties.SetAsDefaultValues());


					wordTargetCovers.Add(targetWordCoverBox);
					wordTargetCoversPooled.RemoveAt(wordTargetCoversPooled.Count - 1);

					AddChild(targetWordCoverBox);
				}
				else
				{
					PaintAttributes attribs = ColorConfig.GetBlockPaintAttributes(ColorConfig.GameplayPanelBackground);
					targetWordCoverBox = new RoundRectangle(spargsWordCover, attribs);
					wordTargetCovers.Add(targetWordCoverBox);
					AddChild(targetWordCoverBox);
				}

				targetWordCoverBox.ToFront();
			}
			if (sendToBack == true)
			{
				mask.ToBack();
			}
			else
			{
				mask.ToFront();
			}
		}

		public void SetAllWordMasksVisible(bool visible)
		{
			foreach (CardWordMask mask in masksList)
			{
				mask.IsVisible = visible;
			}
		}

		/// <summary>
		/// Conversation icons are left as they are.
		/// </summary>
		protected void SetTextsAndMasksVisible(bool visible)
		{
			for (int i = 0; i < masksList.Count; i++)
			{
				masksList[i].IsVisible = visible;
			}
			for (int i = 0; i < lineTextsList.Count; i++)
			{
				lineTextsList[i].IsVisible = visible;
			}
			for (int i = 0; i < wordTargetCovers.Count; i++)
			{
				wordTargetCovers[i].IsVisible = visible;
			}
		}
		/// <summary>
		/// Makes this passage the active one: colours switch to INDEXED with the given batch index,
		/// line brightness returns to full, mask paints follow the new config, and lines, masks and
		/// covers are shown.
		/// </summary>
		public virtual void SetCurrent(int batchIndex = 0)
		{
			this.isCurrentlyActive = true;
			CardConfig.Reset(CardColorMode.INDEXED).BatchIndex = batchIndex;
			PaintProperties.ResetCardPaintAttributes(CardConfig);
			foreach (TextRenderedAsBitmap lineText in lineTextsList)
			{
				lineText.Brightness = (1f);
			}
			foreach (CardWordMask mask in masksList)
			{
				mask.PaintProperties.ResetMaskPaintAttributes(CardConfig);
			}
			SetTextsAndMasksVisible(true);
		}

		public override Tween SetCorrect(int batchIndex = 0)
		{
			return base.SetCorrect(batchIndex);
		}

		/// <summary>
		/// Marks the current sentence answered and rebuilds the layout in the constructor's order,
		/// so its target shows the real phrase and the next sentence's mask takes focus; after the
		/// last sentence every mask is coloured correct.
		/// </summary>
		public void SetWordCorrect()
		{
			_currentQuestionIndex++;
			_SetSentences(_currentQuestionIndex);
			_CreateLines();
			destRect = _SetRectangle();
			roundRect = _SetRoundRectangle();
		}

		/// <summary>
		/// Marks every mask of the current sentence incorrect, including extra masks from a split
		/// target; it indexes numberOfMasksPerSentence by the current sentence, so the passage must
		/// not be complete.
		/// </summary>
		public void OnCountDownTimeOut()
		{

			for (int i = 0; i < numberOfMasksPerSentence[_currentQuestionIndex]; i++)
			{
				masksList[FirstMaskIndexByQuestionIndex(_currentQuestionIndex) + i].SetIncorrect();
			}
		}

		/// <summary>
		/// The round-rect background is drawn only when DrawBackground is set and the rectangle
		/// exists; otherwise a plain node command is made.
		/// </summary>
		public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
		{
			if (DrawBackground == true && roundRect != null)
			{
				return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, roundRect, PaintProperties);
			}
			else
			{
				return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
			}
		}

		protected override void DrawSelf(SKCanvas canvas)
		{
			if (DrawBackground == true && roundRect != null)
			{
				canvas.DrawRoundRect(roundRect, PaintProperties.Fill);
			}
		}

		/// <summary>
		/// Sets H to PosTextsY above and below the text, plus (lines − 1) steps of text size and
		/// LineGap, plus the Top and Bottom bounds of "hjklt". E.g. PosTextsY 60, 3 lines, size 40,
		/// gap 10, Top −30 and Bottom 9 give 60 + 100 + 60 − 21 = 199.
		/// </summary>
		protected SKRect _SetRectangle()
		{
			SKRect lineStringMeasurement = new SKRect();
			lineTextFill.MeasureText("hjklt", ref lineStringMeasurement);
			H = (PosTextsY + (lines.Count - 1) * (lineTextFill.TextSize + LineGap) + PosTextsY + lineStringMeasurement.Top + lineStringMeasurement.Bottom);

			_initialPositionX = _x;
			_initialPositionY = _y;
			// destRect is updated in place once roundRect exists and is allocated only on the
			// first call.
			if (roundRect != null)
			{
				destRect.Left = 0;
				destRect.Top = 0;
				destRect.Right = _w;
				destRect.Bottom = _h;
			}
			else
			{
				destRect = new SKRect(0, 0, _w, _h);
			}
			return destRect;
		}

		/// <summary>
		/// Runs after _SetRectangle, since it copies destRect; the SKRoundRect is reused after the
		/// first call.
		/// </summary>
		protected SKRoundRect _SetRoundRectangle()
		{
			if (roundRect != null)
			{
				roundRect.SetRect(destRect, _radius, _radius);
			}
			else
			{
				roundRect = new SKRoundRect(destRect, _radius, _radius);
			}
			return roundRect;
		}

		/// <summary>
		/// Sums the masks of all earlier sentences, starting at −1 and adding 1 for the sentence
		/// itself. With masks per sentence [1, 2, 1], q 0 gives 0, q 1 gives 1 and q 2 gives 3; q
		/// −1 gives −1, and q 3 stops at the list's end and gives 3.
		/// </summary>
		private int FirstMaskIndexByQuestionIndex(int qIndex)
		{
			int firstMaskIndex = -1;
			for (int i = 0; i < numberOfMasksPerSentence.Count && i <= qIndex; i++)
			{
				firstMaskIndex += i < qIndex ? numberOfMasksPerSentence[i] : 1;
			}
			return firstMaskIndex;
		}

		/// <summary>
		/// The focused mask is the current sentence's first one.
		/// </summary>
		public Card GetCurrentMask()
		{
			return masksList[FirstMaskIndexByQuestionIndex(_currentQuestionIndex)];
		}

		public bool IsPassageComplete()
		{
			if (_currentQuestionIndex >= qData.SentenceList.Count)
			{
				return true;
			}
			return false;
		}

		public QuestionModelGrammar GetCurrentQuestionData()
		{
			return qData.SentenceList[_currentQuestionIndex];
		}

		/// <summary>
		/// Destroys active and pooled masks, active and pooled line sprites and the icons before
		/// the base card.
		/// </summary>
		public override void Destroy()
		{
			GameObjectHelper.DestroySpriteList(masksPooled);
			GameObjectHelper.DestroySpriteList(masksList);
			GameObjectHelper.DestroySpriteList(lineTextsList);
			GameObjectHelper.DestroySpriteList(lineTextsPooled);
			GameObjectHelper.DestroySpriteList(abIcons);
			base.Destroy();
		}
	}
}
