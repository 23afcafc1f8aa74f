using Android.Runtime;
using DraneRex.Droid.Activities;
using Xunit;

namespace DraneRex.Tests;

/// <summary>
/// The app installed afresh on the stand-in phone (a German-speaking user) and started once, as a
/// person would start it; the tests of the "App" collection share it.
/// </summary>
public class AppFixture
{
	public AppFixture()
	{
		Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("dranerex-home").FullName);
		Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
		AndroidHost.Locales = "de-DE";
		AndroidHost.Launch(typeof(MainActivity));
		Assert.True(AndroidHost.WaitUntil(() => AndroidHost.Screen().Contains("txtCourseTitle")));
	}
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }
