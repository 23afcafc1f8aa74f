/*
 * Drives the screen shown after progress is completed. The constructor reads menu state, game
 * state and debug flags to pick the first sub-page and a list of next-button labels. The page
 * calls InitCanvasContent, and each OnPaintSurface after that builds the animation sequencer for
 * the current sub-page once and then draws it on every frame. Sequencer events are passed to the
 * main thread as ANIMATION_INITIALIZED, ANIMATION_COMPLETE and SHOW_RATE_DLG. NextSubPage tears
 * the sequencer down and moves the sub-page and the label index forward together. The controller
 * is touched under LogicFrameController.lockLogicForMultiThreads.
 */
using System;
using System.Collections.Generic;

using Xamarin.Essentials;

using SkiaSharp;

using DraneRex.Shared.Animations;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ViewModels
{
	public class ProgressCompleteViewModel
	{
		public string ChapterTitle = string.Empty;
		public string CourseTitle = string.Empty;
		public string UnitTitle = string.Empty;
		public string NextUnitTitle = string.Empty;
		public string NextCourseTitleShort = string.Empty;

		/// <summary>
		/// Raised only when the chapter-complete animation reaches its end; for the other sub-pages
		/// that end raises ANIMATION_COMPLETE.
		/// </summary>
		public event EventHandler SHOW_RATE_DLG;
		/// <summary>
		/// For the chapter page this is raised at the sequencer's trigger point, so it comes before
		/// the animation finishes and before SHOW_RATE_DLG.
		/// </summary>
		public event EventHandler ANIMATION_COMPLETE;
		public event EventHandler ANIMATION_INITIALIZED;

		/// <summary>
		/// Null until the first InitialiseAnimation and again after DestroyAnimation, which is why
		/// every handler and margin getter checks it for null.
		/// </summary>
		protected IAnimationCanvas animationController;
		public bool IsCourseLastInApp = false;
		bool _animationInitialised = false;
		/// <summary>
		/// The gate OnPaintSurface waits for; set by InitCanvasContent and again at the end of
		/// NextSubPage.
		/// </summary>
		bool _readyToDisplayAnimation = false;
		public CurrentProgressCompleteSubPage CurrentSubPage;
		public ProgressCompleteModel ProgressCompleteInfo;
		NativeViewsOnCanvasDimensions nativeViewDimensions;
		Unit currentUnit;

		public enum NextButtonLabelType { CONTINUE, MENU, NEXT_CHAPTER, NEXT_UNIT, NEXT_COURSE };
		/// <summary>
		/// The labels run in step with the order of sub-pages: the entry at _nextButtonLabelIndex
		/// belongs to the page now showing.
		/// </summary>
		List<NextButtonLabelType> NextButtonLabelList;
		int _nextButtonLabelIndex = 0;

		public string GameScorePercentLabel
		{
			get
			{
				return ProgressCompleteInfo.GameScorePercent.ToString() + "%";
			}
		}

		public int GameScorePercent
		{
			get
			{
				return ProgressCompleteInfo.GameScorePercent;
			}
		}

		public string GameDuration
		{
			get
			{
				// Singular only for exactly 1: 1 gives "Time: 1 second", while 0 or 5 give "Time:
				// 0 seconds" or "Time: 5 seconds".
				return "Time: " + ProgressCompleteInfo.GameDurationSecs.ToString() + (ProgressCompleteInfo.GameDurationSecs == 1 ? " second" : " seconds");
			}
		}

		public bool HasHistory
		{
			get
			{
				return ProgressCompleteInfo.SessionSentenceHistoryList.Count > 0;
			}
		}

		public bool IsShowReviewDialogue
		{
			get
			{
				// The review prompt is held back whenever the course is complete, even if the
				// achievement asks for it.
				return ProgressCompleteInfo.Achievement.IsShowReviewDialogue && !ProgressCompleteInfo.Achievement.IsCourseComplete;
			}
		}

		public Achievement Achievement { get; set; }

		public int CanvasInsetWindowMarginTop
		{
			get
			{
				lock (LogicFrameController.lockLogicForMultiThreads)
				{
					// Read under the shared lock so the value cannot be taken while the controller
					// is being replaced; this gives 0 before an animation exists.
					return animationController != null ? animationController.AnimationInsetWindowMarginTopGlobal : 0;
				}
			}
		}

		public int CanvasInsetWindowMarginBottom
		{
			get
			{
				lock (LogicFrameController.lockLogicForMultiThreads)
				{
					return animationController != null ? animationController.AnimationInsetWindowMarginBottomGlobal : 0;
				}
			}
		}

		public NextButtonLabelType NextButtonLabel
		{
			get
			{
				// Callers may advance only while IsHasNextPage is true; an index past the end
				// makes the list indexer throw.
				return NextButtonLabelList[_nextButtonLabelIndex];
			}
		}

		public bool IsHasNextPage
		{
			get
			{
				// With the two labels {CONTINUE, NEXT_COURSE}: index 0 gives true because 0 < 1,
				// and after one NextSubPage index 1 gives false.
				return _nextButtonLabelIndex < NextButtonLabelList.Count - 1;
			}
		}

		public bool IsInterAdSuitable
		{
			get
			{
				// Show an ad only on level complete.
				return CurrentSubPage != CurrentProgressCompleteSubPage.CHAPTER_COMPLETE &&
					CurrentSubPage != CurrentProgressCompleteSubPage.COURSE_COMPLETE &&
					CurrentSubPage != CurrentProgressCompleteSubPage.APP_COMPLETE;
			}
		}

		//---------------------------------------------------
		// Constructor
		public ProgressCompleteViewModel(NativeViewsOnCanvasDimensions nativeViewDimensions)
		{
			ChapterTitle = MenuManager.GetTitle(MenuManager.TitleType.CurrentChapterTitle);
			UnitTitle = MenuManager.GetTitle(MenuManager.TitleType.CurrentUnitTitle);
			CourseTitle = MenuManager.GetTitle(MenuManager.TitleType.CurrentCourseTitleShort);

			// Achievement is the same object held by the shared ProgressCompleteInfo, so the
			// IsCourseComplete assignments below change game state and not only this view model.
			ProgressCompleteInfo = GameState.ProgressCompleteInfo;
			Achievement = ProgressCompleteInfo.Achievement;

			currentUnit = MenuManager.GetUnit(0);
			this.nativeViewDimensions = nativeViewDimensions;

			IsCourseLastInApp = MenuManager.IsCourseLastInApp();

			// Option 1
			if (MenuManager.IsUnitLastInCurrentChapter() && Achievement.IsCourseComplete)
			{
				// This case is reached only when the unit is the last one in the chapter and the
				// course is already complete. Three labels cover three pages: CHAPTER_COMPLETE
				// shows CONTINUE, NextSubPage leads to COURSE_COMPLETE with CONTINUE, then to
				// APP_COMPLETE with MENU.
				if (MenuManager.IsAppComplete() ||
					(MainConfig.Debug.IsForceAppComplete && MenuManager.IsUnitLastInCurrentCourse()))
				{
					Achievement.IsCourseComplete = true;
					NextButtonLabelList = new List<NextButtonLabelType>(2) { NextButtonLabelType.CONTINUE, NextButtonLabelType.CONTINUE, NextButtonLabelType.MENU };
					CurrentSubPage = CurrentProgressCompleteSubPage.CHAPTER_COMPLETE;
					return;
				}
			}
			// Option 2
			if (MenuManager.IsUnitLastInCurrentChapter())
			{
				// Two pages, CHAPTER_COMPLETE and then COURSE_COMPLETE. The second label depends
				// on position: MENU if this is the last unit of the last course in the app,
				// NEXT_COURSE if it is the last unit of another course, and NEXT_CHAPTER
				// otherwise.
				if (Achievement.IsCourseComplete || (MainConfig.Debug.IsForceCourseComplete &&
													 MenuManager.IsUnitLastInCurrentCourse()))
				{
					Achievement.IsCourseComplete = true;
					NextButtonLabelList = new List<NextButtonLabelType>(2) {
						NextButtonLabelType.CONTINUE,
						MenuManager.IsUnitLastInCurrentCourse() ? (IsCourseLastInApp ? NextButtonLabelType.MENU : NextButtonLabelType.NEXT_COURSE) : NextButtonLabelType.NEXT_CHAPTER
					};
					CurrentSubPage = CurrentProgressCompleteSubPage.CHAPTER_COMPLETE;
					return;
				}
			}
			// Option 3
			if ((MenuManager.IsUnitLastInCurrentChapter() && MenuManager.IsCurrentChapterComplete()) ||
					 MainConfig.Debug.IsForceChapterComplete)
			{
				// A single label means IsHasNextPage is false from the start, so only the chapter
				// page is shown.
				if (MenuManager.IsCourseLastInApp() && MenuManager.IsUnitLastInCurrentCourse())
				{
					NextButtonLabelList = new List<NextButtonLabelType>(1) { NextButtonLabelType.MENU };
				}
				else
				{
					NextButtonLabelList = new List<NextButtonLabelType>(1) { NextButtonLabelType.NEXT_CHAPTER };
				}
				CurrentSubPage = CurrentProgressCompleteSubPage.CHAPTER_COMPLETE;
				// Code past this return runs when no chapter case matched: the list becomes the
				// single NEXT_UNIT label and CurrentSubPage is never assigned, so it keeps its
				// default enum value.
				return;
			}
			// Option 4
			NextButtonLabelList = new List<NextButtonLabelType>(1) { NextButtonLabelType.NEXT_UNIT };
		}

		public List<History> GetPastHistoryList()
		{
			return ProgressCompleteInfo.SessionSentenceHistoryList;
		}

		/// <summary>
		/// Builds the text data and the sequencer for CurrentSubPage, wires that page's handlers,
		/// announces it on the main thread and then starts it.
		/// </summary>
		void InitialiseAnimation(Size2D canvasSize)
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				// Set first, under the lock, so the next paint frame draws through the new
				// controller instead of starting a second build.
				_animationInitialised = true;

				CanvasConfig tickAnimationConfig = new CanvasConfig(canvasSize, CanvasDims.StandardDimensionsUnitComplete,
					CanvasDims.ConstrainedAspectRatioUnitComplete, new Margin2D(),
					nativeViewDimensions.ProgressCompleteMargins());

				// A debug ForcedTrophy turns the trophy on even when the achievement grants no
				// award.
				bool isHasTrophy = Achievement.IsShowAward || MainConfig.Debug.ForcedTrophy != null ? true : false;

				ProgressCompleteAnimationViewModel animationData;
				if (CurrentSubPage == CurrentProgressCompleteSubPage.UNIT_COMPLETE ||
					CurrentSubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
				{
					// A course-complete achievement hides the trophy on this page. Example: a unit
					// with no award and no forced trophy gets "Nice!" and an empty TrophyImage,
					// while any chapter page always gets "Very Good!".
					animationData = new ProgressCompleteAnimationViewModel()
					{
						IsHasTrophy = isHasTrophy && !Achievement.IsCourseComplete,
						TextWellDone = (isHasTrophy && !Achievement.IsCourseComplete) || CurrentSubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE ? "Very Good!" : "Nice!",
						TextFinishedCategoryA = "You have finished the unit!",
						TextTitleA = UnitTitle,
						TrophyImage = !isHasTrophy || Achievement.IsCourseComplete ? string.Empty : (Achievement.ImageFilename ??
																									 MainConfig.Debug.ForcedTrophy),
						AchievementText = Achievement.Title ?? "Placeholder Achievement!",
						GameScorePercent = GameScorePercent,
						SubPage = CurrentSubPage
					};
				}
				else if (CurrentSubPage == CurrentProgressCompleteSubPage.COURSE_COMPLETE)
				{
					// The course page always shows a trophy, using the achievement image and
					// falling back to the debug ForcedTrophy.
					animationData = new ProgressCompleteAnimationViewModel()
					{
						IsHasTrophy = true,
						TextWellDone = "Magnificent!",
						TextFinishedCategoryA = "You have passed the course!",
						TextTitleA = CourseTitle,
						TrophyImage = Achievement.ImageFilename ?? MainConfig.Debug.ForcedTrophy,
						SubPage = CurrentProgressCompleteSubPage.COURSE_COMPLETE
					};
				}
				else
				{
					// Reached for any sub-page other than unit, chapter and course complete; it
					// carries no trophy and no score.
					animationData = new ProgressCompleteAnimationViewModel()
					{
						TextWellDone = "Good Job!",
						TextFinishedCategoryA = "You have finished the app!",
						TextTitleA = "DraneRex Grammar",
						SubPage = CurrentProgressCompleteSubPage.APP_COMPLETE
					};
				}

				// [ Animation Sequencing ]-------
				if (CurrentSubPage == CurrentProgressCompleteSubPage.UNIT_COMPLETE)
				{
					// The jingle follows isHasTrophy, not the IsHasTrophy value above, so a
					// course-complete unit with an award still gets the trophy jingle.
					animationData.JingleSound = isHasTrophy ? SoundClip.JINGLE_UNIT_COMPLETE_WITH_TROPHY : SoundClip.JINGLE_UNIT_COMPLETE;
					animationController = new LevelCompleteAnimationSequencer(tickAnimationConfig, animationData);
					animationController.ON_ANIMATION_COMPLETE += OnUnitCompleteAnimationComplete;
				}
				else if (CurrentSubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
				{
					animationData.JingleSound = SoundClip.JINGLE_CHAPTER_COMPLETE;
					animationData.TextFinishedCategoryB = "You have completed the chapter!";
					animationData.TextTitleB = ChapterTitle;
					// The chapter page alone sets an end delay, and it alone subscribes to the
					// trigger point, which splits ANIMATION_COMPLETE from SHOW_RATE_DLG.
					animationData.EndAnimationDelayTime = Durations.TIMER_LEVEL_COMPLETE_WAIT_SHOW_RATE_PROMPT;
					animationController = new LevelCompleteAnimationSequencer(tickAnimationConfig, animationData);
					animationController.ON_ANIMATION_COMPLETE += OnChapterCompleteAnimationComplete;
					animationController.ON_ANIMATION_TRIGGER_POINT += OnChapterCompleteTriggerPoint;
				}
				else if (CurrentSubPage == CurrentProgressCompleteSubPage.COURSE_COMPLETE)
				{
					animationData.JingleSound = SoundClip.JINGLE_COURSE_COMPLETE;
					animationController = new CourseCompleteAnimationSequencer(tickAnimationConfig, animationData);
					animationController.ON_ANIMATION_COMPLETE += OnCourseCompleteAnimationComplete;
				}
				else
				{
					animationData.JingleSound = SoundClip.JINGLE_APP_COMPLETE;
					// The debug flag shows the total number of courses instead of the number of
					// completed courses.
					animationData.CoursesComplete = MainConfig.Debug.IsForceAppComplete ? MenuManager.GetCount(MenuManager.CountType.Courses, 0) : MenuManager.GetCount(MenuManager.CountType.CoursesCompleted, 0);
					animationController = new CourseCompleteAnimationSequencer(tickAnimationConfig, animationData);
					animationController.ON_ANIMATION_COMPLETE += OnAppCompleteAnimationComplete;
				}
			}

			// Posted before Start and outside the lock, so the page hears of the new controller
			// while the sequencer begins running on this thread.
			MainThread.BeginInvokeOnMainThread(() => {
				//Notify the main page the animation has been initialised and loaded into canvas.
				ANIMATION_INITIALIZED?.Invoke(this, new EventArgs());
			});

			animationController.Start();
		}

		/// <summary>
		/// Each handler removes itself first, so it fires only once for a given controller; the
		/// work is sent to the main thread because the sequencer may raise it from another thread.
		/// </summary>
		void OnChapterCompleteAnimationComplete(object sender, EventArgs e)
		{
			if (animationController != null) // Possible to be null as returned from setting selection dialog.
			{
				animationController.ON_ANIMATION_COMPLETE -= OnChapterCompleteAnimationComplete;

				MainThread.BeginInvokeOnMainThread(() => {
					//Notify the main page the milestone animation has been completed.
					SHOW_RATE_DLG?.Invoke(this, new EventArgs());
				});
			}

			// Level complete animation controller will be released after user interacts with the dialog.
		}

		/// <summary>
		/// The trigger point, not the end of the animation, is what tells the chapter page to show
		/// its completion state.
		/// </summary>
		void OnChapterCompleteTriggerPoint(object sender, EventArgs e)
		{
			if (animationController != null) // Possible to be null as returned from setting selection dialog.
			{
				animationController.ON_ANIMATION_TRIGGER_POINT -= OnChapterCompleteTriggerPoint;

				MainThread.BeginInvokeOnMainThread(() => {
					//Notify the main page the milestones animation has been completed.
					ANIMATION_COMPLETE?.Invoke(this, new EventArgs());
				});
			}

			// Level complete animation controller will be released after user interacts with the dialog.
		}

		void OnUnitCompleteAnimationComplete(object sender, EventArgs e)
		{
			if (animationController != null) // Possible to be null as returned from setting selection dialog.
			{
				animationController.ON_ANIMATION_COMPLETE -= OnUnitCompleteAnimationComplete;

				MainThread.BeginInvokeOnMainThread(() => {
					//Notify the main page the milestone animation has been completed.
					ANIMATION_COMPLETE?.Invoke(this, new EventArgs());
				});
			}

			// Level complete animation controller will be released after user interacts with the dialog.
		}

		void OnCourseCompleteAnimationComplete(object sender, EventArgs e)
		{
			if (animationController != null) // Possible to be null as returned from setting selection dialog.
			{
				animationController.ON_ANIMATION_COMPLETE -= OnCourseCompleteAnimationComplete;

				MainThread.BeginInvokeOnMainThread(() => {
					//Notify the main page the milestones animation has been completed.
					ANIMATION_COMPLETE?.Invoke(this, new EventArgs());
				});
			}
			// Level complete animation controller will be released after user interacts with the dialog.
		}

		void OnAppCompleteAnimationComplete(object sender, EventArgs e)
		{
			if (animationController != null) // Possible to be null as returned from setting selection dialog.
			{
				animationController.ON_ANIMATION_COMPLETE -= OnAppCompleteAnimationComplete;

				MainThread.BeginInvokeOnMainThread(() => {
					//Notify the main page the milestone animation has been completed.
					ANIMATION_COMPLETE?.Invoke(this, new EventArgs());
				});
			}
			// Level complete animation controller will be released after user interacts with the dialog.
		}

		/// <summary>
		/// Clears the canvas on every frame, then builds the animation once when the page is ready,
		/// then draws it.
		/// </summary>
		public void OnPaintSurface(SKCanvas canvas, int canvasWidth, int canvasHeight)
		{
			if (MainConfig.Debug.UseContrastingBackgroundInSkia)
			{
				canvas.Clear(SKColors.DarkRed);
			}
			else
			{
				canvas.Clear(ColorConfig.MainScreenBackground);
			}

			// Both flags are needed: ready without initialised builds the animation, initialised
			// alone only draws.
			if (_animationInitialised == false && _readyToDisplayAnimation)
			{
				InitialiseAnimation(new Size2D(canvasWidth, canvasHeight));
			}
			//-------------------------------------------
			// [Game Loop]
			if (_animationInitialised == true)
			{
				animationController?.UpdateVisualState(canvas);
			}
		}

		public void NextSubPage()
		{
			// The flags are cleared before the teardown so no paint frame draws or rebuilds with
			// the old controller while it is being destroyed.
			_animationInitialised = false;
			_readyToDisplayAnimation = false;
			DestroyAnimation();
			// Example: CHAPTER_COMPLETE becomes COURSE_COMPLETE; APP_COMPLETE or any other value
			// falls to the default and goes back to CHAPTER_COMPLETE.
			CurrentSubPage = CurrentSubPage switch
			{
				CurrentProgressCompleteSubPage.UNIT_COMPLETE => CurrentProgressCompleteSubPage.CHAPTER_COMPLETE,
				CurrentProgressCompleteSubPage.CHAPTER_COMPLETE => CurrentProgressCompleteSubPage.COURSE_COMPLETE,
				CurrentProgressCompleteSubPage.COURSE_COMPLETE => CurrentProgressCompleteSubPage.APP_COMPLETE,
				_ => CurrentProgressCompleteSubPage.CHAPTER_COMPLETE,
			};
			// Kept in step with the sub-page so NextButtonLabel reads the label for the page now
			// showing.
			_nextButtonLabelIndex++;
			_readyToDisplayAnimation = true;
		}

		public void InitCanvasContent()
		{
			// Rebuilds only after the page asks; OnPaintSurface just clears until then.
			_readyToDisplayAnimation = true;
		}

		public void PrepareToDestroy()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				animationController?.PrepareToDestroy();
			}
		}

		public void OnResume()
		{
			// Skips resume until an animation has been built, so a resume before the first paint
			// does nothing.
			if (_animationInitialised == true)
			{
				lock (LogicFrameController.lockLogicForMultiThreads)
				{
					animationController?.Resume();
				}
			}
		}

		public void OnPause()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				animationController?.Pause();
			}
		}

		void DestroyAnimation()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				// All handlers are removed whatever the sub-page, so a late event from the old
				// sequencer cannot reach this view model.
				if (animationController != null)
				{
					// For safety.
					animationController.ON_ANIMATION_COMPLETE -= OnUnitCompleteAnimationComplete;
					animationController.ON_ANIMATION_COMPLETE -= OnChapterCompleteAnimationComplete;
					animationController.ON_ANIMATION_COMPLETE -= OnCourseCompleteAnimationComplete;
					animationController.ON_ANIMATION_COMPLETE -= OnAppCompleteAnimationComplete;
					animationController.ON_ANIMATION_TRIGGER_POINT -= OnChapterCompleteTriggerPoint;
					animationController.ON_ANIMATION_TRIGGER_POINT -= OnCourseCompleteAnimationComplete;
				}

				animationController?.Destroy();
				// Setting it to null makes the null checks in the handlers and margin getters skip
				// work for the controller that was torn down.
				animationController = null;
			}
		}

		public void OnDestroy()
		{
			DestroyAnimation();
		}
	}
}
