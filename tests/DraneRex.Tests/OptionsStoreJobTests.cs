/*
 * Uses the options screen, clearing user data, the consent dialog, the store and the offer screen
 * through taps, then checks stored settings, unit scores and purchase state. Locked is true while
 * unit 12 and chapter 5 are both unplayable, and the store tests use it to see whether a purchase
 * unlocked content. A purchase is refused until CrossInAppBilling.PaysForPurchases is set, and the
 * paid-purchase test then wipes user progress so Locked holds again.
 */
using Android.Runtime;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Plugin.InAppBilling;
using Xunit;

namespace DraneRex.Tests;

/// <summary>The options, clear data, consent, the store and the offer screen, used as a person would.</summary>
[Collection("App")]
public class OptionsStoreJobTests
{
	/// <summary>
	/// Any substring counts here, so the check also matches visible texts and activity names.
	/// </summary>
	static bool Shows(string text) => AndroidHost.Screen().Contains(text);

	static bool Setting(AppOptionEnum key) => AppDataViewModel.GetBooleanSetting(key);

	static List<AppData> StoredSettings() => Saved<AppData>("APP_DATA");

	static bool Locked => !MenuManager.GetUnit(12).IsPlayable && !MenuManager.GetChapter(5).IsPlayable;

	[Fact]
	public void SoundOffAndGameSpeedFromTheGameChangeIt()
	{
		OpenUnit(1, 1);
		StartGame();
		// The game's speed manager and its base speed before the setting changes.
		var speed = Field<GameSpeedManager>(GameState.CurrentGameLoop, "speed");
		float before = Field<float>(speed, "_baseSpeed");
		// The speed setting before the change, used for the expected new base speed and to restore
		// it.
		int setting = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed);
		// A word shot up at the sentence makes a sound, right or wrong.
		using (var heard = new Printed())
		{
			// Shooting any shown word plays a sound, seen as a "sound: " line in the output.
			Shoot(ChoicesShown<CardWordOption>().First());
			Assert.True(AndroidHost.WaitUntil(() => heard.ToString().Contains("sound: ")));
		}
		try
		{
			AndroidHost.Tap("btn_settings");
			AndroidHost.Tap("chkEnabledSoundEffects");
			// A touch at the bar's left edge sets the speed to 0.
			AndroidHost.Touch("skbGameSpeed", 0, 10);
			AndroidHost.Back();
			Assert.False(Setting(AppOptionEnum.IsSoundEffectsEnabled));
			Assert.Equal(0, AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed));
			// The expected base speed scales with 1 + (s - 50) * 0.01 for setting s, and setting 0
			// gives 0.5. For s = 100 that is 1.5, so the old base times 0.5 / 1.5. Checked to 4
			// decimal places.
			Assert.Equal(before * 0.5f / (1 + (setting - 50) * 0.01f), Field<float>(speed, "_baseSpeed"), 4);
			Assert.DoesNotContain("sound: ", Out(() =>
			{
				// With sounds off, a shot and a one-second wait print no sound line.
				Shoot(ChoicesShown<CardWordOption>().First());
				AndroidHost.Wait(1000);
			}));
		}
		finally
		{
			AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsSoundEffectsEnabled, true);
			AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntGameSpeed, setting);
			// Settings are restored and the course list reopened even when an assert fails.
			CourseList();
		}
	}

	[Fact]
	public void SpeechSettingsAreStoredAndSpeechFollowsThem()
	{
		CourseList();
		AndroidHost.Tap("btnOptions");
		try
		{
			// Each radio button and the test button speak at once; the words are read from the
			// captured output.
			Assert.Contains("speak: British English", Out(() => AndroidHost.Tap("radioUK")));
			Assert.Contains("speak: American English", Out(() => AndroidHost.Tap("radioUS")));
			Assert.Contains("speak: This is a test sentence", Out(() => AndroidHost.Tap("btnTestTTS")));
			// The volume and rate bars are touched at the left edge and stored as 0 and 50. Pitch
			// is touched at its right edge and stored as 150.
			AndroidHost.Touch("skbSpeechVolume", 0, 10);
			AndroidHost.Touch("skbSpeechRate", 0, 10);
			AndroidHost.Touch("skbSpeechPitch", AndroidHost.FindView("skbSpeechPitch").Width - 1, 10);
			AndroidHost.Tap("chkEnabledTTS");
			// With speech off, the test button speaks nothing.
			Assert.DoesNotContain("speak: ", Out(() => AndroidHost.Tap("btnTestTTS")));
			AndroidHost.Back();
			// Stored rows keyed by the option's enum name.
			var saved = StoredSettings().ToDictionary(d => d.Key, d => d.Value);
			Assert.Equal("US", saved[nameof(AppOptionEnum.StrSelectedTTSLocale)]);
			Assert.Equal("0", saved[nameof(AppOptionEnum.IntTextToSpeechVolume)]);
			Assert.Equal("50", saved[nameof(AppOptionEnum.IntTextToSpeechRate)]);
			Assert.Equal("150", saved[nameof(AppOptionEnum.IntTextToSpeechPitch)]);
			Assert.False(Setting(AppOptionEnum.IsTextToSpeechEnabled));
		}
		finally
		{
			AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, true);
			AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntTextToSpeechVolume, 100);
			AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntTextToSpeechRate, 100);
			AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntTextToSpeechPitch, 100);
		}
	}

	[Fact]
	public void TranslationsOffHidesThemInTheCourseList()
	{
		CourseList();
		// The second course row shows its translation before the option changes.
		Assert.True(AndroidHost.FindView("txtCourseBody", 2).Visibility == Android.Views.ViewStates.Visible);
		try
		{
			AndroidHost.Tap("btnOptions");
			AndroidHost.Tap("chkShowTranslations");
			AndroidHost.Back();
			Assert.False(Setting(AppOptionEnum.IsUseTranslations));
			Assert.False(Shows("txtCourseBody"));
		}
		finally
		{
			AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUseTranslations, true);
		}
	}

	[Fact]
	public void ClearUserDataAsksThenWipesProgressAndRestoresPurchases()
	{
		// Unit 1 is logged as completed and the menu rebuilt, giving it a score of 75 before the
		// wipe.
		Task.Run(async () =>
		{
			await GameState.LogUnitsCompletedAsTestScript(new List<int> { 1 });
			await MenuManager.Init(true);
			await MenuManager.UpdateContentPlayableAndProgress();
		}).Wait();
		CourseList();
		AndroidHost.Tap("btnOptions");
		AndroidHost.Tap("btnClearUserData");
		// No keeps the score at 75.
		AndroidHost.Tap("btnNo");
		Assert.Equal(75, MenuManager.GetUnit(1).Score);
		AndroidHost.Tap("btnClearUserData");
		AndroidHost.Tap("btnYes");
		Assert.True(Shows("MainActivity"));
		// Yes wipes scores and stats, but one purchase is still counted locally, unit 1 stays
		// playable and Locked still holds.
		Assert.Equal(0, MenuManager.GetUnit(1).Score);
		Assert.Equal("0", Text("txtStatsUnitsCompleted", 1));
		Assert.Equal(1, MenuManager.GetLocalPurchasesCount());
		Assert.True(MenuManager.GetUnit(1).IsPlayable && Locked);
		// A setting changed after the wipe is stored, and a restart finds it.
		try
		{
			AndroidHost.Tap("btnOptions");
			AndroidHost.Tap("chkEnabledSoundEffects");
			AndroidHost.Back();
			// The stored row is polled until it reads False.
			Assert.True(AndroidHost.WaitUntil(() => StoredSettings().Single(d => d.Key == nameof(AppOptionEnum.IsSoundEffectsEnabled)).Value == "False"));
			// A fresh start from the HOME folder, with the options opened, still shows the box
			// unchecked.
			Assert.Contains("chkEnabledSoundEffects CheckBox \"Sound effects\" unchecked", FreshStart(Environment.GetEnvironmentVariable("HOME"), "MainActivity", "tap btnOptions"));
		}
		finally
		{
			AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsSoundEffectsEnabled, true);
		}
	}

	[Fact]
	public void ConsentChangeAsksAgainAndStoresTheAnswer()
	{
		CourseList();
		AndroidHost.Tap("btnOptions");
		AndroidHost.Tap("btnGDPRChange");
		AndroidHost.Tap("btnNotUsePersonalData");
		AndroidHost.Tap("btnUseNPAAds");
		// Those two choices finish consent without giving it.
		Assert.False(Setting(AppOptionEnum.IsGDPRConsentGiven));
		Assert.True(Setting(AppOptionEnum.IsGDPRConsentFinished));
		AndroidHost.Tap("btnGDPRChange");
		AndroidHost.Tap("btnUsePersonalData");
		Assert.True(Setting(AppOptionEnum.IsGDPRConsentGiven));
		// Agreeing closes the consent screen.
		Assert.False(Shows("btnUsePersonalData"));
	}

	[Fact]
	public void StoreListsProductsAndRefusesUnpaidPurchaseAndRestoresNone()
	{
		CourseList();
		AndroidHost.Tap("btnStore");
		var ids = MenuManager.GetProductContent().Select(p => p.ProductId).ToList();
		// Each product row shows its id and a space, in GetProductContent order. Asking for the
		// row past the last one throws.
		for (int row = 1; row <= ids.Count; row++)
			Assert.Equal(ids[row - 1] + " ", Text("txtProductState", row));
		Assert.Throws<ArgumentException>(() => AndroidHost.FindView("txtProductState", ids.Count + 1));
		// Buying the first product unpaid shows the failure and leaves everything locked.
		AndroidHost.Tap("txtProduct", 1);
		Assert.True(Shows("The purchase could not be completed."));
		AndroidHost.Tap("btnOK");
		Assert.True(Shows("MainActivity") && Locked);
		AndroidHost.Tap("btnStore");
		// Restore finds nothing new: there is still one local purchase.
		AndroidHost.Tap("btnRestorePurchases");
		AndroidHost.Tap("btnOK");
		Assert.Equal(1, MenuManager.GetLocalPurchasesCount());
		Assert.True(Locked);
	}

	[Fact]
	public void OfferScreenFromLockedUnitsRefusesBuyNow()
	{
		CourseList();
		AndroidHost.Tap("txtCourseTitle", 3);
		AndroidHost.Tap("txtChapterTitle", 1);
		AndroidHost.Tap("purchase_button");
		Assert.Equal("all_courses", Text("txtBillingOfferBigTitle"));
		Assert.Equal("course_next_steps", Text("txtBillingOfferSmallTitle"));
		// The offer's small price reads 0.00.
		Assert.True(Shows("txtBillingOfferSmallPrice TextView \"0.00\""));
		AndroidHost.Tap("btnBillingOfferBigBuyNow");
		AndroidHost.Tap("btnOK");
		Assert.True(Shows("UnitActivity") && Locked);
	}

	[Fact]
	public void PaidPurchaseUnlocksTheCourse()
	{
		CourseList();
		Assert.True(Locked);
		// Purchases are paid from here on; the finally block turns this off.
		CrossInAppBilling.PaysForPurchases = true;
		try
		{
			AndroidHost.Tap("btnStore");
			AndroidHost.Tap("txtProduct", 1);
			Assert.True(Shows("Thank you for your purchase."));
			Assert.False(Locked);
		}
		finally
		{
			CrossInAppBilling.PaysForPurchases = false;
			// Wiping user progress takes the purchase away, so Locked holds again afterwards.
			Task.Run(AppDataViewModel.ClearUserProgressData).Wait();
		}
		Assert.True(Locked);
	}
}
