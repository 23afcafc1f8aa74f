/*
 * Shows and edits the app's settings screen: sound effects, text to speech, countdown timer,
 * translations, English speech dialect, speech volume, rate and pitch, and game speed. When
 * loading has finished, OnCreate inflates the layout, hides actions that are blocked while a game
 * exists, and copies stored values into the controls. OnResume then attaches change handlers that
 * write each edit straight back through AppDataViewModel, and OnPause detaches them again. Leaving
 * the screen stops speech, starts a background save and returns a result carrying the REFRESH
 * extra. If loading has not finished, OnResume sends the user to MainActivity instead.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.Views;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ContentData;
using static Android.Widget.SeekBar;
using DraneRex.Droid.SetupScripts;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// Because ConfigurationChanges lists screen size and orientation, Android does not recreate
    /// the activity for those changes, so OnCreate and the stored-value load do not run again on
    /// rotation.
    /// </summary>
    [Activity (
		Label = "@string/app_name",
		Theme = "@style/AppTheme",
		MainLauncher = false,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait
		)]
	public class AppOptionsActivity : AppCompatActivity
    {
        BannerAdViewContainer bannerAdView;
        CheckBox chkSoundEffects;
        CheckBox chkTTS;
        CheckBox chkCountdownTimerEnabled;
        CheckBox chkUseTranslations;
        SeekBar skbSpeechVolume;
        SeekBar skbSpeechRate;
        SeekBar skbSpeechPitch;
        SeekBar skbGameSpeed;
        Button btnGDPRChange;
        Button btnClearUserData;
        Button btnTestTTS;
        FocusableImageViewButton imgBackButton;
        TextView txtPageTitle;
        TextView txtTranslations;
        RadioButton rbtUK;
        RadioButton rbtUS;
        RelativeLayout rlyShowTranslations;

        /// <summary>
        /// Holds the stored speech locale string read in GetPreferencesFromDatabase; it only
        /// decides which dialect radio button starts checked.
        /// </summary>
        private string selectedLanguage = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			// When loading has not finished, no layout is set and every view field stays null.
			// OnPause and OnDestroy use the same guard, and OnResume redirects to MainActivity.
			if (LoadingSetup.FinishedLoading) {
				SetContentView (Resource.Layout.activity_app_options);

				txtPageTitle = (TextView)FindViewById (Resource.Id.headerPageTitle);
				txtPageTitle.Text = ResourceHelper.GetString (Resource.String.GameOptions);
				chkSoundEffects = (CheckBox)FindViewById (Resource.Id.chkEnabledSoundEffects);
				chkTTS = (CheckBox)FindViewById (Resource.Id.chkEnabledTTS);
				chkCountdownTimerEnabled = (CheckBox)FindViewById (Resource.Id.chkEnabledTimeCounting);
				chkUseTranslations = (CheckBox)FindViewById (Resource.Id.chkShowTranslations);
				skbSpeechVolume = (SeekBar)FindViewById (Resource.Id.skbSpeechVolume);
				skbSpeechRate = (SeekBar)FindViewById (Resource.Id.skbSpeechRate);
				skbSpeechPitch = (SeekBar)FindViewById (Resource.Id.skbSpeechPitch);
				skbGameSpeed = (SeekBar)FindViewById (Resource.Id.skbGameSpeed);
				imgBackButton = (FocusableImageViewButton)FindViewById (Resource.Id.imgBack);
				txtTranslations = (TextView)FindViewById (Resource.Id.txtTranslations);
				rlyShowTranslations = FindViewById<RelativeLayout> (Resource.Id.RelativeLayoutShowTranslations);

				imgBackButton.Click += ImgBackButton_Click;

				btnTestTTS = (Button)FindViewById (Resource.Id.btnTestTTS);

				rbtUK = (RadioButton)FindViewById (Resource.Id.radioUK);
				// The dialect radios react to Click rather than CheckedChange, so setting Checked
				// in code does not save anything. Only a tap writes the setting, and these
				// handlers stay attached across pause and resume.
				rbtUK.Click += RbtUK_Click;

				rbtUS = (RadioButton)FindViewById (Resource.Id.radioUS);
				rbtUS.Click += RbtUS_Click;

				btnClearUserData = (Button)FindViewById (Resource.Id.btnClearUserData);
				// Clearing user data is hidden while a current game exists, and its handler is
				// attached only when the button stays visible.
				if (GameState.IsCurrentGameExists) {
					btnClearUserData.Visibility = ViewStates.Gone;
				} else {
					btnClearUserData.Click += BtnClearUserData_Click;
				}

				btnGDPRChange = (Button)FindViewById (Resource.Id.btnGDPRChange);
				// When IsShowGDPRButton returns false, the GDPR button keeps whatever visibility
				// the layout gives it. The container check below depends on that default.
				if (MenuManager.IsShowGDPRButton ()) {
					if (GameState.IsCurrentGameExists) {
						btnGDPRChange.Visibility = ViewStates.Gone;
					} else {
						btnGDPRChange.Visibility = ViewStates.Visible;
						btnGDPRChange.Click += BtnGDPRChange_Click;
					}
				}

				// The surrounding clear-data row is collapsed only when both of its buttons are
				// gone, so no empty section is left on screen.
				if (btnGDPRChange.Visibility == ViewStates.Gone && btnClearUserData.Visibility == ViewStates.Gone) {
					LinearLayout lytClear = FindViewById<LinearLayout> (Resource.Id.LinearLayoutClearData);
					lytClear.Visibility = ViewStates.Gone;
				}

				bannerAdView = (BannerAdViewContainer)FindViewById (Resource.Id.BannerAdViewContainerAppOptions);
				bannerAdView.RefreshAdView (AdMobConstants.AdUnitBannerAppOptions);

				// This must run before OnResume attaches the change handlers. Otherwise, setting
				// Checked and Progress from stored values would fire them and write each value
				// straight back.
				GetPreferencesFromDatabase ();

				// The translations row appears only when grammar translations are supported. Its
				// label is converted to a spannable with a flag image, sized from the dimension
				// and integer resources passed in.
				if (TranslationsManager.SupportsGrammarTranslations) {
					string sEnableTranslations = ResourceHelper.GetString (Resource.String.EnableLanguageTranslations);

					txtTranslations.SetText (PseudoHtmlToSpanConverter.StringToSpanWithFlagIfLanguageSupported (sEnableTranslations, Resource.Dimension.flag_span_gap, Resource.Dimension.flag_span_width, Resource.Integer.flag_span_offset_y_percent), TextView.BufferType.Spannable);
				} else {
					rlyShowTranslations.Visibility = ViewStates.Gone;
				}
			}
        }

		/// <summary>
		/// Saves the new checkbox state at once. Like the other change handlers, it is attached
		/// only between OnResume and OnPause.
		/// </summary>
		private void ChkUseTranslations_CheckedChange (object? sender, CompoundButton.CheckedChangeEventArgs e)
		{
			AppDataViewModel.SetBooleanSetting (AppOptionEnum.IsUseTranslations, chkUseTranslations.Checked);
		}

		#region Checkboxes functionalities

        private void SoundEffectsCheckBox_CheckedChange (object? sender, CompoundButton.CheckedChangeEventArgs e) {
	        AppDataViewModel.SetBooleanSetting (AppOptionEnum.IsSoundEffectsEnabled, chkSoundEffects.Checked);
        }

        private void TtsCheckBox_CheckedChange (object? sender, CompoundButton.CheckedChangeEventArgs e) {
            AppDataViewModel.SetBooleanSetting (AppOptionEnum.IsTextToSpeechEnabled, chkTTS.Checked);
        }

        private void ImgBackButton_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }
        
        private void ChkCountdownTimerEnabled_CheckedChange (object? sender, CompoundButton.CheckedChangeEventArgs e)
		{
			AppDataViewModel.SetBooleanSetting (AppOptionEnum.IsCountdownTimerEnabled, chkCountdownTimerEnabled.Checked);
		}

		/// <summary>
		/// Both radios are set in code so only one stays checked. The stored value is
		/// EnglishDialect.US.ToString(), the same string GetPreferencesFromDatabase compares
		/// against. Current speech is stopped before the locale name is spoken, so the new voice
		/// can be heard right away.
		/// </summary>
		private void RbtUS_Click(object sender, EventArgs e)
		{
			rbtUK.Checked = false;
			rbtUS.Checked = true;
			AppDataViewModel.SetStringSetting(AppOptionEnum.StrSelectedTTSLocale, EnglishDialect.US.ToString());
			TextToSpeechPlayer.Stop();
			TextToSpeechPlayer.Speak(TextToSpeechPlayer.GetTTSLocaleNameSpokenString(), false);
		}

		private void RbtUK_Click(object sender, EventArgs e)
		{
			rbtUK.Checked = true;
			rbtUS.Checked = false;
			AppDataViewModel.SetStringSetting(AppOptionEnum.StrSelectedTTSLocale, EnglishDialect.GB.ToString());
			TextToSpeechPlayer.Stop();
			TextToSpeechPlayer.Speak(TextToSpeechPlayer.GetTTSLocaleNameSpokenString(), false);
		}

		private void BtnClearUserData_Click(object sender, EventArgs e)
		{
			// Opens a confirmation dialog tagged "exit_app". The completion handler is subscribed
			// after Show and is only reached through that dialog's event.
			DialogueConfirmPassLayout dialog = new DialogueConfirmPassLayout(Resource.Layout.layout_delete_data);
			AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
			dialog.Cancelable = true;
			dialog.Show (transaction, "exit_app");
			dialog.OnDialogueComplete += DeleteData_OnDialogueComplete;
		}

		/// <summary>
		/// This is async void, so nothing awaits it. When confirmed, it clears progress, then
		/// restores purchases through a temporary BillingViewModel whatever the clear returned.
		/// Only when the clear succeeded does it restart MainActivity with ClearTop and finish. A
		/// cancelled dialog changes nothing.
		/// </summary>
		private async void DeleteData_OnDialogueComplete (object? sender, OnDialogueConfirmArgs e)
		{
			if (e.IsConfirmed) {
				bool success = await AppDataViewModel.ClearUserProgressData ();
				BillingViewModel bv = new BillingViewModel ();
				await bv.RestorePurchases (false);
				bv.Dispose ();
				if (success) {
					Intent intent = new Intent (this, typeof (MainActivity));
					intent.AddFlags (ActivityFlags.ClearTop);
					StartActivity (intent);
					Finish ();
				}
			} else {
				// Do Nothing
			}
		}

		private void BtnGDPRChange_Click (object sender, EventArgs e)
		{
			GDPRConsent gdprConsent = new GDPRConsent(this, true);
			gdprConsent.ShowConsent(true);
		}

		#endregion
        
        void GetPreferencesFromDatabase()
        {
            chkSoundEffects.Checked = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsSoundEffectsEnabled);
            chkTTS.Checked = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled);
            chkUseTranslations.Checked = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations);
            chkCountdownTimerEnabled.Checked = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled);
	        selectedLanguage = AppDataViewModel.GetStringSetting(AppOptionEnum.StrSelectedTTSLocale);
	        // Any stored locale other than the GB or US strings, including an empty value, falls
	        // back to checking UK.
	        if (selectedLanguage == EnglishDialect.GB.ToString()) {
		        rbtUK.Checked = true;
		        rbtUS.Checked = false;
	        } else if (selectedLanguage == EnglishDialect.US.ToString()) {
		        rbtUK.Checked = false;
		        rbtUS.Checked = true;
	        } else {
		        rbtUK.Checked = true;
		        rbtUS.Checked = false;
	        }
            // Game speed and speech volume are stored as raw SeekBar progress values. Rate and
            // pitch are stored on a 50 to 150 scale and converted to a 0 to 100 position here.
            skbGameSpeed.Progress = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed);
            skbSpeechVolume.Progress = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechVolume);
            // For example, a stored rate of 120 gives (120 - 50) * 100 / 100 = 70 percent. A
            // stored value below 50 or above 150 would give a position outside 0 to 100.
            skbSpeechRate.Progress = ConvertScaleToPercent(AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechRate), 50, 150);
            skbSpeechPitch.Progress = ConvertScaleToPercent(AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechPitch), 50, 150);
        }

        /// <summary>
        /// Maps v from [min, max] linearly onto 0 to 100, and the int cast truncates toward zero.
        /// With min 50 and max 150, the span is exactly 100, so whole numbers map without loss.
        /// </summary>
        int ConvertScaleToPercent(float v, float min, float max)
        {
            return (int)((v - min) * 100 / (max - min));
        }

        /// <summary>
        /// Inverse of ConvertScaleToPercent. A position of 70 with min 50 and max 150 gives 50 + 70
        /// * 100 / 100 = 120, so a round trip returns the stored value.
        /// </summary>
        int ConvertPercentToScale(float v, float min, float max)
        {
            return (int)(min + v * (max - min) / 100);
        }

		private void GameSpeedSeek_ProgressChanged (object? sender, ProgressChangedEventArgs e)
		{
			AppDataViewModel.SetIntegerSetting (AppOptionEnum.IntGameSpeed, skbGameSpeed.Progress);
		}

		private void SpeechVolumeSeek_ProgressChanged (object? sender, ProgressChangedEventArgs e)
		{
			AppDataViewModel.SetIntegerSetting (AppOptionEnum.IntTextToSpeechVolume, skbSpeechVolume.Progress);
		}
		
		private void SpeechRateSeek_ProgressChanged (object? sender, ProgressChangedEventArgs e)
        {
	        // Stores the rate back on the 50 to 150 scale, not as the raw position, so the stored
	        // value keeps the same meaning as when it was read.
	        AppDataViewModel.SetIntegerSetting (AppOptionEnum.IntTextToSpeechRate, ConvertPercentToScale (skbSpeechRate.Progress, 50, 150));
        }

		private void SpeechPitch_ProgressChanged (object? sender, ProgressChangedEventArgs e)
		{
			AppDataViewModel.SetIntegerSetting (AppOptionEnum.IntTextToSpeechPitch, ConvertPercentToScale (skbSpeechPitch.Progress, 50, 150));
		}

		public override void OnBackPressed ()
		{
			BackButtonPressed ();
		}
		/// <summary>
		/// Shared by the header back image and the system back key. SaveTransaction runs on the
		/// thread pool and is not awaited, so finishing does not wait for the save.
		/// </summary>
		private void BackButtonPressed()
		{
			TextToSpeechPlayer.Stop();
			Task.Run(() => AppDataViewModel.SaveTransaction());
			// If a listening game is running and speech was just turned off, GameIntroActivity is
			// started with SingleTop and REFRESH, as well as being set as the result. Otherwise
			// only the result carries REFRESH.
			if (GameState.IsListeningGameInProgress && !chkTTS.Checked)
			{
				Intent intent = new Intent(this, typeof(GameIntroActivity));
				intent.AddFlags(ActivityFlags.SingleTop);
				intent.PutExtra(PutExtraKey.REFRESH.ToString(), true);
				SetResult (Result.Ok,intent);
				StartActivity(intent);
				Finish();
			}
			else
			{
				Intent intent = new Intent();
				intent.PutExtra(PutExtraKey.REFRESH.ToString(), true);
				SetResult (Result.Ok, intent);
				Finish();
			}
        }

		/// <summary>
		/// Stops any speech first so the test sentence is not queued behind it.
		/// </summary>
		private void TestTTSButton_Click(object sender, EventArgs e)
		{
			TextToSpeechPlayer.Stop();
			TextToSpeechPlayer.Speak("This is a test sentence", false);
		}
		
		protected override void OnPause()
		{
			base.OnPause();
			// Detaches exactly the handlers OnResume attaches, so repeated pause and resume cycles
			// never stack duplicate handlers that save twice.
			if (LoadingSetup.FinishedLoading)
			{
				btnTestTTS.Click -= TestTTSButton_Click;
				chkSoundEffects.CheckedChange -= SoundEffectsCheckBox_CheckedChange;
				chkTTS.CheckedChange -= TtsCheckBox_CheckedChange;
				chkCountdownTimerEnabled.CheckedChange -= ChkCountdownTimerEnabled_CheckedChange;
				skbSpeechVolume.ProgressChanged -= SpeechVolumeSeek_ProgressChanged;
				skbGameSpeed.ProgressChanged -= GameSpeedSeek_ProgressChanged;
				skbSpeechPitch.ProgressChanged -= SpeechPitch_ProgressChanged;
				skbSpeechRate.ProgressChanged -= SpeechRateSeek_ProgressChanged;
				chkUseTranslations.CheckedChange -= ChkUseTranslations_CheckedChange;
				if (bannerAdView != null)
					bannerAdView.Pause();
			}
        }

        protected override void OnResume()
        {
            base.OnResume();
			if (LoadingSetup.FinishedLoading)
			{
				btnTestTTS.Click += TestTTSButton_Click;
				chkSoundEffects.CheckedChange += SoundEffectsCheckBox_CheckedChange;
				chkTTS.CheckedChange += TtsCheckBox_CheckedChange;
				chkCountdownTimerEnabled.CheckedChange += ChkCountdownTimerEnabled_CheckedChange;
				skbSpeechVolume.ProgressChanged += SpeechVolumeSeek_ProgressChanged;
				skbGameSpeed.ProgressChanged += GameSpeedSeek_ProgressChanged;
				skbSpeechPitch.ProgressChanged += SpeechPitch_ProgressChanged;
				skbSpeechRate.ProgressChanged += SpeechRateSeek_ProgressChanged;
				chkUseTranslations.CheckedChange += ChkUseTranslations_CheckedChange;

				if (bannerAdView != null)
					bannerAdView.Resume();
				
				// Logs an "options" screen view on every resume, including returns from the GDPR
				// or clear-data dialogs.
				ServiceContainer.Resolve<IFirebaseAnalyticsService> ().LogScreenView ("options");
			}
			else
			{
	            // Reached when the activity starts before loading has finished. ClearTop brings
	            // MainActivity forward, and this screen finishes without showing anything.
	            Intent intent = new Intent(this, typeof(MainActivity));
	            intent.AddFlags(ActivityFlags.ClearTop);
	            StartActivity(intent);
	            Finish();
			}
		}
		
		protected override void OnDestroy()
        {
			if (LoadingSetup.FinishedLoading)
			{
				// The null-conditional call covers a banner view that FindViewById did not return.
				bannerAdView?.Destroy();
			}
			base.OnDestroy();
		}
	}
}
