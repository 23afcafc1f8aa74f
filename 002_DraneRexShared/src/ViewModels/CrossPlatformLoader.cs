/*
 * Runs the app's startup sequence in a fixed order and reports progress through the UpdateMessage
 * event. It copies database files, initializes app settings and menus, and runs a one-time user
 * data conversion. It then loads translations, text-to-speech, history and test scripts, and
 * finally starts LogicFrameController. The static suspend and resume handlers save and flush state
 * and pause or restart the players and the logic loop.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Data;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.Tests;
using DraneRex.Shared.TextToSpeech;
using System;
using System.Text;
using System.Threading.Tasks;

namespace DraneRex.Shared.ViewModels
{
	public class CrossPlatformLoader
	{
		public event EventHandler<UpdateMessageEventArgs> UpdateMessage;
		public delegate void IABMessageEventHandler(object sender, UpdateMessageEventArgs e);
		/// <summary>
		/// A static log that each startup step appends to.
		/// </summary>
		public static string DebugText = "Debug text";

		public class UpdateMessageEventArgs : EventArgs
		{
			public string Message { get; set; }
			/// <summary>
			/// A percentage from 0 to 100 that rises with each startup step, from 5 after file
			/// copying to 90 before test scripts.
			/// </summary>
			public int Progress { get; set; }
		}

		private void CreateMessageEvent(string message, int progress = 0)
		{
			UpdateMessageEventArgs mea = new UpdateMessageEventArgs
			{
				Message = message,
				Progress = progress
			};
			UpdateMessage?.Invoke(this, mea);
		}

		private async Task AddDebugDelayIfRequired()
		{
			if (Config.MainConfig.Debug.IsAddMockDelaysIntoLoadingSequence)
				await Task.Delay(Config.MainConfig.Debug.MockDelayTimeInIntroLoadingSeqence);
		}

		public async Task Init()
		{
			await AddDebugDelayIfRequired();

			DebugText += "Before DataFileManager.CopyContentAndUserDatabaseFilesAtStartUp()";
			// The database files must be in place before AppDataViewModel and MenuManager read
			// from them.
			DataFileManager.CopyContentAndUserDatabaseFilesAtStartUp();
			CreateMessageEvent("CopyContentAndUserDatabaseFilesAtStartUp()", 5);
			DebugText += "DataFileManager.CopyContentAndUserDatabaseFilesAtStartUp()";
			await AddDebugDelayIfRequired();

			CreateMessageEvent("AppDataViewModel.Init()", 10);
			await AppDataViewModel.Init();
			await AddDebugDelayIfRequired();
			CreateMessageEvent("MenuManager.Init()", 20);
			await MenuManager.Init(false);
			// This debug flag clears the completion setting so the conversion runs on every start.
			if(Config.MainConfig.Debug.IsTestV2UserDataConversion)
			{
				AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsDataConversionCompleted, false);
			}
			if(!AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsDataConversionCompleted))
			{
				UserDataConverter dataConverter = new UserDataConverter();
				if (Config.MainConfig.Debug.IsTestV2UserDataConversion)
				{
					DebugText += "Debug.IsTestV2UserDataConversion";
					dataConverter.CopyUserDataFilesFromAssets();
				}
				bool convert = dataConverter.DoUserDataFilesExistInPersonalFolder();
				CreateMessageEvent("MenuManager.UpdateContentPlayableAndProgress", 40);
				// Progress and achievements are initialized before converting old user data; the
				// else branch runs the same two steps without converting.
				await MenuManager.UpdateContentPlayableAndProgress();
				CreateMessageEvent("AchievementsViewModel.Init()", 45);
				await AchievementsViewModel.Init(false);
				if (convert)
				{
					DebugText += "Data conversion started";
					dataConverter.DecompressUserDataFiles();
					await dataConverter.Convert();
				}
				else
				{
					DebugText += "Data conversion NOT started";
					// With no old data files, the achievements part of the conversion is marked
					// done so it is not attempted later.
					AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsDataConversionAchievementsCompleted, true);
				}
				AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsDataConversionCompleted, true);
				CreateMessageEvent("dataConverter.Convert()", 50);
				// Saves the completion flag, so later starts take the else branch.
				await AppDataViewModel.SaveTransaction();
			}
			else
			{
				CreateMessageEvent("MenuManager.UpdateContentPlayableAndProgress", 40);
				await MenuManager.UpdateContentPlayableAndProgress();
				CreateMessageEvent("AchievementsViewModel.Init()", 45);
				await AchievementsViewModel.Init(false);
			}
			await AddDebugDelayIfRequired();

			CreateMessageEvent("TranslationsManager.InitAsync()", 50);
			await TranslationsManager.Init();
			await AddDebugDelayIfRequired();


			CreateMessageEvent("TextToSpeechPlayer.Init()", 75);
			// Text-to-speech starts on a background task and is not awaited, so later steps and
			// the logic loop can begin before it finishes.
			_ = Task.Run(() => TextToSpeechPlayer.Init());
			await AddDebugDelayIfRequired();

			CreateMessageEvent("SentenceHistoryViewModel.Init()", 85);
			await HistoryViewModel.Init();

			CreateMessageEvent("TestManager.RunDataTestScripts() [if selected]", 90);
			await TestManager.RunDataTestScriptsAsync();
			await AddDebugDelayIfRequired();

			// Started last, after all data the loop may read has been loaded.
			LogicFrameController.Start();
		}

		public static void OnApplicationSuspended()
		{
			// Saving settings and flushing queued database queries run as background tasks that
			// are not awaited before the players stop and cached bitmaps are destroyed.
			_ = Task.Run(() => AppDataViewModel.SaveTransaction());
			if (DatabaseManager.QueryListCount() > 0)
				_ = Task.Run(() => DatabaseManager.ExecuteAsyncDatabaseQueryList());
			LogicFrameController.Stop();
			TextToSpeechPlayer.OnApplicationSuspended();
			AudioSFXPlayer.OnApplicationSuspended();
			DrawManager.DestroyAllCachedBitmaps();
		}

		public static void OnApplicationResumed()
		{
			AudioSFXPlayer.OnApplicationResumed();
			_ = Task.Run(() => TextToSpeechPlayer.OnApplicationResumed());
			LogicFrameController.OnApplicationResumed();
		}		
	}
}
