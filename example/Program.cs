// The host's part: starts EldaTia on the stand-in phone (stubs/Android Device), then plays one user action a line from
// standard input and prints the screen after each. The phone keeps its data in $XDG_DATA_HOME (default ~/.local/share).
using System.Globalization;
using Android.App;
using EldaTia.App.Droid;

const string help = "type <view> <text> | tap <view> | item <list> <row> | menu <item> | dialog <button> | back | wait <seconds> | screen";

Device.DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "eldatia-device");
if (Environment.GetEnvironmentVariable("ELDATIA_DEVICE_LOG") != null)
    Device.Log = Console.Error;
Device.Start(typeof(MainApplication));
Device.Launch();
Show();

for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#'))
        continue;
    var rest = words.Length > 1 ? words[1] : "";
    Console.WriteLine("> " + line.Trim());
    try
    {
        switch (words[0])
        {
            case "type":
                var field = rest.Split(' ', 2);
                Device.Type(field[0], field.Length > 1 ? field[1] : "");
                break;
            case "tap": Device.Tap(rest); break;
            case "item":
                var list = rest.Split(' ', 2);
                Device.TapItem(list[0], list[1]);
                break;
            case "menu": Device.PickMenu(rest); break;
            case "dialog": Device.AnswerDialog(rest); break;
            case "back": Device.Back(); break;
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
            case "screen": break;
            default: Console.WriteLine(help); continue;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
    Show();
}

static void Show()
{
    Console.Write(Device.Screen());
    while (Device.Errors.TryDequeue(out var error))
        Console.WriteLine($"!! app error: {error.GetType().Name}: {error.Message}");
    Console.WriteLine();
}
