// Not a stand-in: the start of the app on the stand-in phone. It launches the activity marked
// MainLauncher, or the one named on the command line (as `am start` would), then reads commands on
// standard input, one a line, and after each prints what is on screen:
//   screen | tap ID [ROW] | touch ID X Y | drag ID X1 Y1 X2 Y2 | back | wait MS | shot ID FILE.png
//   | start ACTIVITY | home | resume | quit
// What would leave the app (a URL, the share sheet, speech, a sound) is printed as one line.
using System;
using System.Globalization;
using System.Reflection;
using Android.Runtime;

namespace DraneRex.Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            AndroidHost.AppAssembly = Assembly.Load("DraneRex.Droid");
            AndroidHost.Locales = Environment.GetEnvironmentVariable("ANDROID_LOCALES") ?? AndroidHost.Locales;
            Run(() => AndroidHost.Launch(args.Length > 0 ? args[0] : null));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 0)
                {
                    Run(() => Command(w));
                }
            }
        }

        static void Command(string[] w)
        {
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            switch (w[0])
            {
                case "screen": break;
                case "tap": AndroidHost.Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : 0); break;
                case "touch": AndroidHost.Touch(w[1], F(2), F(3)); break;
                case "drag": AndroidHost.Drag(w[1], F(2), F(3), F(4), F(5)); break;
                case "back": AndroidHost.Back(); break;
                case "wait": AndroidHost.Wait(long.Parse(w[1])); break;
                case "shot": AndroidHost.Shot(w[1], w[2]); break;
                case "start": AndroidHost.Start(w[1]); break;
                case "home": AndroidHost.Home(); break;
                case "resume": AndroidHost.Resume(); break;
                default: throw new ArgumentException($"unknown command {w[0]}");
            }
        }

        /// <summary>Runs a command and prints the screen; a bad command or a crash of the app is
        /// printed as one line (a crash's stack goes to standard error).</summary>
        static void Run(Action command)
        {
            try
            {
                command();
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {e.Message}");
                if (!(e is ArgumentException || e is FormatException || e is IndexOutOfRangeException))
                {
                    Console.Error.WriteLine(e);
                }
            }
            Console.WriteLine(AndroidHost.Screen());
        }
    }
}
