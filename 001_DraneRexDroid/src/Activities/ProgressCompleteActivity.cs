/*
 * Runs the results screen shown at the end of a section. A SkiaSharp GL canvas is drawn by
 * ProgressCompleteViewModel, and a native header, list and Next button fade in over it once the
 * canvas animation ends. OnCreate builds the views and view model only when
 * LoadingSetup.FinishedLoading is set. The canvas's first layout change enables input, subscribes
 * to the view model's events and starts the canvas content; the view model's initialized event
 * fills the list, and its complete event fades the views in. Next either moves to the view model's
 * next sub-page or leaves the screen. Flags keep click and paint handlers from being attached
 * twice across lifecycle calls.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using Plugin.StoreReview;
using SkiaSharp.Views.Android;
using AndroidX.AppCompat.App;

namespace DraneRex.Droid.Activities
{
	///-------------------------------------------------------------------------------------------------
	/// <summary> An activity for displaying progress results at the end of a section. </summary>
	///
	/// <seealso cref="T:AndroidX.AppCompat.App.AppCompatActivity"/>
	///-------------------------------------------------------------------------------------------------

	[Activity(Label = "ProgressCompleteActivity", MainLauncher = false, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ProgressCompleteActivity : AppCompatActivity
	{
		#region Private Constants and Members
		private Button btnNext;
		private FocusableImageViewButton btnBackIcon;
		private FocusableImageViewButton btnReplay;
		private FocusableImageViewButton btnSentenceHistory;
		private FocusableImageViewButton btnShareProgressComplete;
		private SelectableTextView txtProgressCompleteHeader;
		private RecyclerView rvwProgressComplete;

		private ProgressCompleteViewModel viewModel;
	
		private ProgressCompleteAdapter progressCompleteAdapter;

		private RelativeLayout pageLayout;
		private RelativeLayout navBarProgressComplete;

		/// <summary>
		/// True while the click handlers are attached. EnableButtons(true) is called from both
		/// OnCanvasWindowResized and OnResume, so this stops each handler being added twice.
		/// </summary>
		private bool _isButtonClicksEnabled = false;
		/// <summary>
		/// Cleared when the screen starts leaving and while the sentence history dialog is open.
		/// Next, Replay, back and history check it, so a second tap during a transition does
		/// nothing. Share does not check it.
		/// </summary>
		private bool _isNavigationEnabled = true;
		/// <summary>
		/// True while CanvasView_PaintSurface is attached to the canvas; set and cleared only by
		/// EnablePaintSurface.
		/// </summary>
		private bool _isPaintSurfaceEnabled = false;
		/// <summary>
		/// Set once a review has been requested, so this activity instance asks for it at most
		/// once.
		/// </summary>
		private bool _isShowAppReview = false;

		private BannerAdViewContainer bannerAdView;
		/// <summary>
		/// Besides drawing, the canvas takes clicks, which EnableButtons routes to BtnNext_Click.
		/// </summary>
		protected SKGLTextureView canvasView;

		/// <summary>
		/// These tweens fade the native views in after the canvas animation. Only tweenNextBtn's
		/// end event is listened to.
		/// </summary>
		private ViewTween tweenRecycler;
		private ViewTween tweenRecyclerHeader;
		private ViewTween tweenNextBtn;

		/// <summary>
		/// A value of -1 means the recycler's bottom margin from the layout has not been read yet.
		/// SetRecyclerDimensions stores it on its first call, so later sub-pages start again from
		/// that value instead of stacking margins.
		/// </summary>
		private int _configuredRecyclerBottomMargin = -1;
		#endregion

		///-------------------------------------------------------------------------------------------------
		/// <summary> Called when is created. </summary>
		///
		/// <param name="savedInstanceState"> Bundle containing the saved instance data. </param>
		///-------------------------------------------------------------------------------------------------

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// When loading has not finished, no view or view model is created. OnResume then sends
			// the user to MainActivity, and the other lifecycle methods skip their work on the
			// same flag.
			if(LoadingSetup.FinishedLoading)
			{
				SetContentView(Resource.Layout.activity_progresscomplete);

				// UI Elements
				btnNext = FindViewById<Button>(Resource.Id.btnNext);
				btnReplay = FindViewById<FocusableImageViewButton>(Resource.Id.btnReplay);
				btnSentenceHistory = FindViewById<FocusableImageViewButton>(Resource.Id.btnSentenceHistory);

				btnShareProgressComplete = FindViewById<FocusableImageViewButton>(Resource.Id.btnShareProgressComplete);

				pageLayout = FindViewById<RelativeLayout>(Resource.Id.activity_progress_complete);

				canvasView = FindViewById<SKGLTextureView>(Resource.Id.progress_complete_canvas);
				btnBackIcon = FindViewById<FocusableImageViewButton>(Resource.Id.btnBackIcon);

				navBarProgressComplete = FindViewById<RelativeLayout>(Resource.Id.navBarProgressComplete);

				// Only the side paddings come from resources. The top margin, bottom padding,
				// icon size, HUD and text heights are passed as 0.
				viewModel = new ProgressCompleteViewModel(new NativeViewsOnCanvasDimensions(verticalMargin: 0, verticalPadding: 0, buttonSizeInPanel: 0, hudIconAreaHeightWithMargins: 0, textHeightInPanel: 0,
					                                                                        horizontalPadding: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.left_side_padding_without_iconsize), 
					                                                                        horizontalMargin: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.left_side_padding_with_iconsize)));

				// The banner is loaded with the ad unit for this screen, and later follows the
				// activity's pause, resume and destroy.
				bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.banner_ad_view);
				bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerProgressComplete);

				// The history button stays at its layout default unless the view model reports
				// history.
				if (viewModel.HasHistory)
					btnSentenceHistory.Visibility = ViewStates.Visible;

				// When the label contains '(' and its measured width is wider than
				// bottom_button_width, a line break goes in before the '('. For example, a 300 px
				// label on a 250 px button wraps to put the bracketed part on a second line.
				// Labels without '(' never wrap here.
				string btnNextText = GetLabelText(viewModel.NextButtonLabel);
				int wordWrapIndex = btnNextText.IndexOf('(');
				if(wordWrapIndex > -1 && btnNext.Paint != null)
				{
					float btnTextWidth = btnNext.Paint.MeasureText(btnNextText);
					int buttonWidth = ResourceHelper.GetDimensionInPixels(Resource.Dimension.bottom_button_width);
					if (btnTextWidth > buttonWidth)
						btnNextText = btnNextText.Insert(wordWrapIndex, "\n");
				}

				// The pseudo-HTML label is turned into a spannable text with its symbols replaced.
				btnNext.SetText(PseudoHtmlToSpanConverter.StringToSpanWithSymbolsReplaced(btnNextText), TextView.BufferType.Spannable);
				
				// PaintSurface
				canvasView.LayoutChange += OnCanvasWindowResized;
				canvasView.RequestLayout();



				// native progress
				txtProgressCompleteHeader = FindViewById<SelectableTextView>(Resource.Id.txtProgressCompleteHeader);
				rvwProgressComplete = FindViewById<RecyclerView>(Resource.Id.rvwProgressComplete);

				// The progress list is a plain vertical list.
				rvwProgressComplete.SetLayoutManager(new LinearLayoutManager(rvwProgressComplete.Context));
	
				tweenRecyclerHeader = new ViewTween(this, txtProgressCompleteHeader);
				tweenRecycler = new ViewTween(this, rvwProgressComplete);
				
				tweenNextBtn = new ViewTween(this, btnNext);
			}
		}

		/// <summary>
		/// Maps the view model's label type to display text. The three NEXT_* types use MenuManager
		/// titles, and any other value falls back to the btnNext string. Dialect markers are
		/// removed from all results.
		/// </summary>
		private string GetLabelText(ProgressCompleteViewModel.NextButtonLabelType labelType)
		{
			string strLabelPlain = labelType switch
			{
				ProgressCompleteViewModel.NextButtonLabelType.CONTINUE => ResourceHelper.GetString(Resource.String.btnNext),
				ProgressCompleteViewModel.NextButtonLabelType.MENU => ResourceHelper.GetString(Resource.String.btnFinish),
				ProgressCompleteViewModel.NextButtonLabelType.NEXT_CHAPTER => MenuManager.GetTitle(MenuManager.TitleType.NextChapterTitle),
				ProgressCompleteViewModel.NextButtonLabelType.NEXT_UNIT => MenuManager.GetTitle(MenuManager.TitleType.NextUnitTitle),
				ProgressCompleteViewModel.NextButtonLabelType.NEXT_COURSE => MenuManager.GetTitle(MenuManager.TitleType.NextCourseTitleShort),
				_ => ResourceHelper.GetString(Resource.String.btnNext)
			};

			return ContentHelper.CleanEnglishDialectMarkers(strLabelPlain);
		}

		/// <summary>
		/// The view model events are subscribed before InitCanvasContent, so events raised while
		/// the content starts are not missed.
		/// </summary>
		private void OnCanvasWindowResized(object sender, EventArgs e)
		{
			canvasView.LayoutChange -= OnCanvasWindowResized;

			EnableButtons(true);
			navBarProgressComplete.Visibility = ViewStates.Visible;
			viewModel.ANIMATION_COMPLETE += _OnCanvasAnimationSequenceFinished;
			viewModel.ANIMATION_INITIALIZED += OnAnimationInitialized;

			// The rate dialog is only hooked up when the screen opens on the chapter page, the one
			// that raises it. ShowNativeAppReview unsubscribes itself, so it runs at most once.
			if (viewModel.CurrentSubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
				viewModel.SHOW_RATE_DLG += ShowNativeAppReview;

			viewModel.InitCanvasContent();
		}

		/// <summary>
		/// Draws only while the texture surface is available. The view model gets the render
		/// target's pixel width and height.
		/// </summary>
		private void CanvasView_PaintSurface(object sender, SKPaintGLSurfaceEventArgs args)
		{
			if (canvasView.IsAvailable)
			{
				viewModel.OnPaintSurface(args.Surface.Canvas, args.BackendRenderTarget.Width, args.BackendRenderTarget.Height);
			}
		}

		/// <summary>
		/// Unsubscribes itself, so it runs once for each sub-page. _BeginNextSubPageSetup
		/// subscribes it again for the next one.
		/// </summary>
		private void _OnCanvasAnimationSequenceFinished(object sender, EventArgs e)
		{
			viewModel.ANIMATION_COMPLETE -= _OnCanvasAnimationSequenceFinished;

			// The app-complete sub-page has no list or header. Only the Next button fades in.
			if (viewModel.CurrentSubPage != CurrentProgressCompleteSubPage.APP_COMPLETE)
				SetUpNativeProgressAnimation();
			else
			{
				// The end handler is attached after the tween starts, as in
				// SetUpNativeProgressAnimation.
				tweenNextBtn.Tween(Resource.Animation.native_fade_in);
				tweenNextBtn.AnimationEnd += OnNativeProgressAnimationEnd;
			}
		}

		/// <summary>
		/// The views must be visible before they fade in. Only the Next button's tween gets an end
		/// handler, so the end work runs once per fade rather than three times.
		/// </summary>
		private void SetUpNativeProgressAnimation()
		{
			rvwProgressComplete.Visibility = ViewStates.Visible;
			txtProgressCompleteHeader.Visibility = ViewStates.Visible;
			
			tweenRecycler.Tween(Resource.Animation.native_fade_in);
			tweenRecyclerHeader.Tween(Resource.Animation.native_fade_in);
			tweenNextBtn.Tween(Resource.Animation.native_fade_in);

			tweenNextBtn.AnimationEnd += OnNativeProgressAnimationEnd;
		}

		/// <summary>
		/// Unsubscribes itself, then runs a full collection of generation 2 after the fade, unless
		/// the debug flag turns this off.
		/// </summary>
		private void OnNativeProgressAnimationEnd(View view, ViewTween tween)
		{
			tween.AnimationEnd -= OnNativeProgressAnimationEnd;

			if (!MainConfig.Debug.IsDisabledOpportuneGC)
				GC.Collect(2);
		}

		//Run next subpage animation
		private void _BeginNextSubPageSetup()
		{
			RunOnUiThread(() =>
			{
				rvwProgressComplete.Visibility = ViewStates.Gone;
				txtProgressCompleteHeader.Visibility = ViewStates.Gone;
				btnNext.Visibility = ViewStates.Invisible;

				viewModel?.NextSubPage();
	
				btnNext.Text = GetLabelText(viewModel.NextButtonLabel);

				// Subscribed again because the handler removed itself after the last sub-page.
				viewModel.ANIMATION_COMPLETE += _OnCanvasAnimationSequenceFinished;
			});
		} 
	
		/// <summary>
		/// Runs on the UI thread. The list data and header text are chosen by sub-page, and any
		/// other sub-page is filled like UNIT_COMPLETE. APP_COMPLETE gets neither a list nor a
		/// header.
		/// </summary>
		private void OnAnimationInitialized(object sender, EventArgs e)
		{
			RunOnUiThread(() =>
			{
				if (viewModel.CurrentSubPage != CurrentProgressCompleteSubPage.APP_COMPLETE)
				{
					SetRecyclerDimensions();
					if (viewModel.CurrentSubPage == CurrentProgressCompleteSubPage.UNIT_COMPLETE)
						progressCompleteAdapter = new ProgressCompleteAdapter(MenuManager.GetCompleteUnitTitlesAndScore());
					else if (viewModel.CurrentSubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
						progressCompleteAdapter = new ProgressCompleteAdapter(MenuManager.GetCompleteChapterTitles());
					else if (viewModel.CurrentSubPage == CurrentProgressCompleteSubPage.COURSE_COMPLETE)
						progressCompleteAdapter = new ProgressCompleteAdapter(MenuManager.GetCompleteCourseTitles());
					else
						progressCompleteAdapter = new ProgressCompleteAdapter(MenuManager.GetCompleteUnitTitlesAndScore());

					rvwProgressComplete.SetAdapter(progressCompleteAdapter);

					txtProgressCompleteHeader.Text = viewModel.CurrentSubPage switch
					{
						CurrentProgressCompleteSubPage.UNIT_COMPLETE => viewModel.ChapterTitle,
						CurrentProgressCompleteSubPage.CHAPTER_COMPLETE => viewModel.CourseTitle,
						CurrentProgressCompleteSubPage.COURSE_COMPLETE => ResourceHelper.GetString(Resource.String.progress_complete_all),
						_ => viewModel.ChapterTitle,
					};
				}	
			});

		}

		/// <summary>
		/// Places the header below the canvas inset. It also sets the recycler's bottom margin so
		/// the list ends above the Next button. With a page height of 1800, a button Y of 1600, a
		/// button top margin of 20, a configured margin of 16 and an inset of 40, the margin is
		/// 1800 - 1600 - 20 + 16 + 40 = 236.
		/// </summary>
		private void SetRecyclerDimensions()
		{
			if (txtProgressCompleteHeader.LayoutParameters is RelativeLayout.LayoutParams paramsHeader)
				paramsHeader.TopMargin = viewModel.CanvasInsetWindowMarginTop;

			if (rvwProgressComplete.LayoutParameters is RelativeLayout.LayoutParams paramsRecycler)
			{
				if (_configuredRecyclerBottomMargin == -1)
					_configuredRecyclerBottomMargin = paramsRecycler.BottomMargin;

				var btnParams = btnNext.LayoutParameters as RelativeLayout.LayoutParams;

				paramsRecycler.BottomMargin = (int)(pageLayout.Height - btnNext.GetY() - (btnParams?.TopMargin ?? 0) + _configuredRecyclerBottomMargin + viewModel.CanvasInsetWindowMarginBottom);
			}
		}

		/// <summary>
		/// Also handles canvas clicks. When the view model reports another sub-page, the screen
		/// stays and moves to it; otherwise it leaves through GoForwardsToNext.
		/// </summary>
		private void BtnNext_Click(object sender, EventArgs e)
		{
			if (_isNavigationEnabled)
			{
				if (viewModel.IsHasNextPage)
					_BeginNextSubPageSetup();
				else
					GoForwardsToNext(null, null);
			}
		}

		/// <summary>
		/// Logs the replay with the current unit code, then only finishes this activity, which
		/// shows whatever activity sits below it.
		/// </summary>
		private void BtnReplay_Click(object sender, EventArgs e)
		{
			if (_isNavigationEnabled)
			{
				ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogLevelReplay(MenuManager.GetCurrentUnitCodeForAnalytics());
				GoToGameIntroActivity(null, null);
			}
		}

		/// <summary>
		/// The share runs on a thread-pool task that nothing awaits, so any failure there does not
		/// reach this handler.
		/// </summary>
		private void BtnShareProgressComplete_Click(object sender, EventArgs e)
		{
			ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogShare("Unknown", "Unknown");

			Task.Run(() => { return ShareViewModel.ShareUri(ResourceHelper.GetString(Resource.String.txtShareUs) + ": " + ResourceHelper.GetString(Resource.String.progress_complete_all), MainConfig.GetShareUrl()); });
		}

		private void BtnBackIcon_Click(object sender, EventArgs e)
		{
			BackNavigation();
		}

		/// <summary>
		/// Does not call the base method, so the system back button always goes through
		/// BackNavigation and never simply finishes the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			BackNavigation();
		}

		private void BackNavigation()
		{
			if(_isNavigationEnabled)
				GoToUnitMenuActivity(null, null);
		}

		private void GoForwardsToNext(object sender, EventArgs e)
		{
			// A MENU label leads to the course menu. Any other label moves to the next unit,
			// then closes this activity.
			if(viewModel.NextButtonLabel == ProgressCompleteViewModel.NextButtonLabelType.MENU)
				GoToCourseMenuActivity(null, null);
			else
			{ 
				// The next unit is chosen before this activity closes.
				MenuManager.SetNextUnit(false);
				GoToGameIntroActivity(null, null);
			}
		}

		/// <summary>
		/// Input is removed and navigation blocked before Finish, so taps made while the activity
		/// is closing do nothing.
		/// </summary>
		private void GoToGameIntroActivity(object sender, EventArgs e)
		{
			EnableButtons(false);
			viewModel.PrepareToDestroy();
			_isNavigationEnabled = false;
			Finish();
		}

		/// <summary>
		/// Returns to UnitActivity when it is in the back stack. If it is not, the next unit is
		/// chosen and MainActivity is shown. ReorderToFront brings an existing instance forward
		/// instead of making a new one.
		/// </summary>
		private void GoToUnitMenuActivity(object sender, EventArgs e)
		{
			EnableButtons(false);
			viewModel.PrepareToDestroy();
			_isNavigationEnabled = false;

			Intent trvChapterActivity;
			if (UnitActivity.IsInActivitysStack)
				trvChapterActivity = new Intent(this, typeof(UnitActivity));
			else
			{
				MenuManager.SetNextUnit(false);
				trvChapterActivity = new Intent(this, typeof(MainActivity));
			}

			trvChapterActivity.AddFlags(ActivityFlags.ReorderToFront);
			StartActivity(trvChapterActivity);
			Finish();
		}

		private void GoToChapterMenuActivity(object sender, EventArgs e)
		{
			EnableButtons(false);
			viewModel.PrepareToDestroy();
			_isNavigationEnabled = false;

			Intent trvChapterActivity = new Intent(this, typeof(ChapterActivity));
			trvChapterActivity.AddFlags(ActivityFlags.ReorderToFront);
			StartActivity(trvChapterActivity);
			Finish();
		}

		/// <summary>
		/// The course menu is MainActivity, brought forward with ReorderToFront.
		/// </summary>
		private void GoToCourseMenuActivity(object sender, EventArgs e)
		{
			EnableButtons(false);
			viewModel.PrepareToDestroy();
			_isNavigationEnabled = false;

			Intent trvChapterActivity = new Intent(this, typeof(MainActivity));
			trvChapterActivity.AddFlags(ActivityFlags.ReorderToFront);
			StartActivity(trvChapterActivity);
			Finish();
		}

		/// <summary>
		/// Navigation is blocked and the view model paused while the dialog is open.
		/// OnSentenceHistoryClosed undoes both when the dialog completes.
		/// </summary>
		private void BtnSentenceHistory_Click(object sender, EventArgs e)
		{
			if (_isNavigationEnabled)
			{
				_isNavigationEnabled = false;
				var tag = ResourceHelper.GetString(Resource.String.sentence_history);
				var dialog = new DialoguePause(tag, viewModel.GetPastHistoryList(), false);

				var transaction = SupportFragmentManager.BeginTransaction();
				dialog.Cancelable = true;
				dialog.Show(transaction, tag);
				dialog.OnDialogueComplete += OnSentenceHistoryClosed;
				viewModel.OnPause();
			}
		}

		private void OnSentenceHistoryClosed(object sender, EventArgs e)
		{
			_isNavigationEnabled = true;
			viewModel.OnResume();
		}

		/// <summary>
		/// Unsubscribes first, so the rate event is handled at most once. A review is requested
		/// when the view model asks for it or a debug flag forces it. Another debug flag shows a
		/// local confirm dialog instead of the store plugin's review request.
		/// </summary>
		private async void ShowNativeAppReview(object sender, EventArgs args)
		{
			viewModel.SHOW_RATE_DLG -= ShowNativeAppReview;

			if ((viewModel.IsShowReviewDialogue || MainConfig.Debug.ForceRateDlg) && !_isShowAppReview ) 
			{
				_isShowAppReview = true;
			
				if (MainConfig.Debug.IsTestAppStoreReviewDummyDlg)
				{
					var tag = GetString(Resource.String.RateApp);
					var rateAppDummy = new DialogueConfirm(tag, true);
					var trans = SupportFragmentManager.BeginTransaction();
					rateAppDummy.Cancelable = true;
					rateAppDummy.Show(trans, "rate_app");
					rateAppDummy.OnDialogueComplete += ReviewAppDummy_OnDialogueComplete;
				}
				else
					await CrossStoreReview.Current.RequestReview(MainConfig.Debug.IsTestNativeAppStoreReview);
			}
		}

		/// <summary>
		/// A confirmed dummy dialog opens the app rating through LinkHelper.
		/// </summary>
		private void ReviewAppDummy_OnDialogueComplete(object sender, OnDialogueConfirmArgs e)
		{
			if (e.IsConfirmed)
				LinkHelper.RateApp(this);
		}

		/// <summary>
		/// When enabling, the handler is removed before it is added, so it is never attached twice.
		/// When disabling, it is removed whatever the flag says.
		/// </summary>
		private void EnablePaintSurface(bool enable)
		{
			if (enable && !_isPaintSurfaceEnabled && canvasView != null)
			{
				canvasView.PaintSurface -= CanvasView_PaintSurface; //Remove any excess
				canvasView.PaintSurface += CanvasView_PaintSurface;
				_isPaintSurfaceEnabled = true;
			}
			else if (!enable && canvasView != null)
			{
				canvasView.PaintSurface -= CanvasView_PaintSurface; //Remove any excess
				_isPaintSurfaceEnabled = false;
			}
		}

		/// <summary>
		/// Enabling happens only when the handlers are not attached yet. Disabling always
		/// unsubscribes; removing a handler that is not attached does nothing.
		/// </summary>
		private void EnableButtons(bool enable)
		{
			if (enable && !_isButtonClicksEnabled)
			{
				btnNext.Click += BtnNext_Click;
				canvasView.Click += BtnNext_Click;
				btnReplay.Click += BtnReplay_Click;
				btnShareProgressComplete.Click += BtnShareProgressComplete_Click;
				btnBackIcon.Click += BtnBackIcon_Click;
				btnSentenceHistory.Click += BtnSentenceHistory_Click;

				_isButtonClicksEnabled = true;
			}
			else if (!enable)
			{
				btnBackIcon.Click -= BtnBackIcon_Click;
				btnNext.Click -= BtnNext_Click;
				canvasView.Click -= BtnNext_Click;
				btnReplay.Click -= BtnReplay_Click;
				btnShareProgressComplete.Click -= BtnShareProgressComplete_Click;

				btnSentenceHistory.Click -= BtnSentenceHistory_Click;

				_isButtonClicksEnabled = false;
			}
		}

		#region Lifecycle Events
		///-------------------------------------------------------------------------------------------------
		/// <summary> Actions to take when the app is initially run. </summary>
		///-------------------------------------------------------------------------------------------------
		protected override void OnResume()
		{
			// When loading has not finished, the screen is replaced by MainActivity right away.
			// Otherwise input, the banner and canvas painting start again, and a screen view is
			// logged on each resume.
			base.OnResume();

			if (LoadingSetup.FinishedLoading)
			{
				viewModel?.OnResume();
				EnableButtons(true);
				bannerAdView?.Resume();
				EnablePaintSurface(true);

				ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("progress_complete");
			}
			else
			{
				Intent trvMainActivity = new Intent(this, typeof(MainActivity));
				trvMainActivity.AddFlags(ActivityFlags.ReorderToFront);
				StartActivity(trvMainActivity);
				Finish();
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Actions to take when the app is paused or the home button is pressed on the device. 
		/// </summary>
		///-------------------------------------------------------------------------------------------------
		protected override void OnPause()
		{
			// Input is detached while the activity is paused, so taps then are ignored. OnResume
			// attaches it again.
			base.OnPause();

			if(LoadingSetup.FinishedLoading)
			{
				bannerAdView?.Pause();
				viewModel.OnPause();
				EnableButtons(false);
			}
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Actions to take when the game/app is totally stopped. </summary>
		///-------------------------------------------------------------------------------------------------

		protected override void OnStop()
		{
			// A null btnNext means OnCreate never set up the views, so there is nothing to detach.
			if (LoadingSetup.FinishedLoading && btnNext != null)
			{
				EnablePaintSurface(false);
				EnableButtons(false);
			}
			base.OnStop();
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Actions to take when the game/app is destroyed. This includes when the device is rotated. </summary>
		///-------------------------------------------------------------------------------------------------

		protected override void OnDestroy()
		{
			// Painting stops and listeners are removed before the view model and banner are torn
			// down.
			if (LoadingSetup.FinishedLoading && btnNext != null)
			{
				EnablePaintSurface(false);
				RemoveAllListeners();
				AudioSFXPlayer.StopAllSounds(); // for back button sfx
				viewModel?.OnDestroy();
				bannerAdView?.Destroy();
			}
			base.OnDestroy();
		}

		///-------------------------------------------------------------------------------------------------
		/// <summary> Remove all event subscriptions. </summary>
		///-------------------------------------------------------------------------------------------------

		private void RemoveAllListeners()
		{
			// Detaches every handler this activity added to views, tweens, the view model and the
			// canvas, and destroys the tweens.
			EnableButtons(false);

			tweenRecycler.AnimationEnd -= OnNativeProgressAnimationEnd;
			tweenNextBtn.AnimationEnd -= OnNativeProgressAnimationEnd;

			tweenRecyclerHeader?.Destroy();
			tweenRecycler?.Destroy();
			tweenNextBtn?.Destroy();

			viewModel.ANIMATION_COMPLETE -= _OnCanvasAnimationSequenceFinished;
			viewModel.ANIMATION_INITIALIZED -= OnAnimationInitialized;
			viewModel.SHOW_RATE_DLG -= ShowNativeAppReview;

			canvasView.LayoutChange -= OnCanvasWindowResized;
		}

		#endregion
	}
}
