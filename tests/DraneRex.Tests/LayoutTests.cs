/*
 * Reads each activity source of the Android project, finds the layout it passes to SetContentView
 * and the view ids it looks up with a cast or generic FindViewById, inflates that layout and
 * checks each id is there as that type. Every mismatch goes into one list, so a single run reports
 * all of them.
 */
using System.Text.RegularExpressions;
using Android.Runtime;
using Android.Views;
using DraneRex.Droid;
using Xunit;

namespace DraneRex.Tests;

public class LayoutTests
{
    /// <summary>Each activity's layout (its SetContentView) inflates and holds every view id that the
    /// activity looks up, as the class it casts the view to; the pairs are read from the sources.</summary>
    [Fact]
    public void ActivityLayoutsHoldTheViewsTheirCodeLooksUp()
    {
        // The Android project folder, five levels above the test output directory.
        string droid = Path.GetFullPath("../../../../../001_DraneRexDroid", AppContext.BaseDirectory);
        AndroidHost.AppAssembly = typeof(Resource).Assembly;
        // View types from Android and from the app assembly, so a cast to one of the app's own
        // view classes can be matched by its simple name.
        var viewTypes = new[] { typeof(View).Assembly, typeof(Resource).Assembly }.SelectMany(a => a.GetTypes())
            .Where(t => typeof(View).IsAssignableFrom(t)).ToList();
        var wrong = new List<string>();

        foreach (string file in Directory.GetFiles(Path.Combine(droid, "src", "Activities"), "*Activity.cs"))
        {
            string source = File.ReadAllText(file);
            string layout = Regex.Match(source, @"SetContentView\s*\(Resource\.Layout\.(\w+)\)").Groups[1].Value;
            View root = LayoutInflater.From(AndroidHost.Application).Inflate(Id("Layout", layout), null, false);
            // Group 1 is the type in the cast form and group 2 the type in the generic form. Only
            // one matches, so joining them gives the type.
            foreach (Match m in Regex.Matches(source, @"(?:\(([\w.]+)\)\s*FindViewById|FindViewById<([\w.]+)>)\s*\(Resource\.Id\.(\w+)\)"))
            {
                // A qualified name such as Android.Widget.TextView is cut to TextView.
                string type = (m.Groups[1].Value + m.Groups[2].Value).Split('.').Last();
                View view = root.FindViewById(Id("Id", m.Groups[3].Value));
                // A missing id gives null, which IsInstanceOfType rejects, so the view is reported
                // as missing.
                if (!viewTypes.Any(t => t.Name == type && t.IsInstanceOfType(view)))
                {
                    wrong.Add($"{layout}: {m.Groups[3].Value} is {view?.GetType().Name ?? "missing"}, not {type}");
                }
            }
        }
        Assert.Empty(wrong);
    }

    /// <summary>
    /// Reads the named constant from a nested class of Resource, such as Layout or Id, by
    /// reflection.
    /// </summary>
    static int Id(string kind, string name) => (int)typeof(Resource).GetNestedType(kind).GetField(name).GetValue(null);
}
