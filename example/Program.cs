// The host's part: starts EldaTia on the stand-in phone (stubs/Android Device), then plays one user action a line from
// standard input and prints the screen after each. The phone keeps its data in $XDG_DATA_HOME (default ~/.local/share).
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.App;
using EldaTia.App.Droid;
using Microsoft.Maui.Devices.Sensors;

// Usage text listing every command the loop below understands; it is printed whenever a line
// starts with a word the switch does not know.
const string help = "type <view> <text> | tap <view> | item <list> <row> | longitem <list> <row> | swipe <list> <row> <menu text> | menu <item> | dialog <button> | back"
    + " | scan <text> | place <latitude> <longitude> | push <json> | notification <title> | contact <name>;<phone> | pick <contact or file> | page <method> [args] | wait <seconds> | screen";

Device.DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "eldatia-device");
// Any value of this variable, even an empty one, sends the device's log to standard error; only an
// unset variable keeps it off.
if (Environment.GetEnvironmentVariable("ELDATIA_DEVICE_LOG") != null)
    Device.Log = Console.Error;
// Start is given the application type and must run before Launch; the screen is printed once
// before any input is read.
Device.Start(typeof(MainApplication));
Device.Launch();
Show();

for (string line; (line = Console.ReadLine()) != null;)
{
    // Splits off only the command word, so the rest keeps its spaces: "type note buy milk" gives
    // "type" and "note buy milk".
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped with no echo and no screen.
    if (words.Length == 0 || words[0].StartsWith('#'))
        continue;
    var rest = words.Length > 1 ? words[1] : "";
    Console.WriteLine("> " + line.Trim());
    try
    {
        switch (words[0])
        {
            case "type":
                // The view name ends at the first space; the text after it may hold spaces and is
                // empty when missing.
                var field = rest.Split(' ', 2);
                Device.Type(field[0], field.Length > 1 ? field[1] : "");
                break;
            case "tap": Device.Tap(rest); break;
            case "item":
                var list = rest.Split(' ', 2);
                // A line without a row makes list[1] throw; the catch below prints that as a "!"
                // line.
                Device.TapItem(list[0], list[1]);
                break;
            case "longitem":
                var held = rest.Split(' ', 2);
                Device.LongTapItem(held[0], held[1]);
                break;
            case "swipe":
                // Split into at most three parts, so the menu text may hold spaces while the list
                // and row may not.
                var swiped = rest.Split(' ', 3);
                Device.Swipe(swiped[0], swiped[1], swiped[2]);
                break;
            case "menu": Device.PickMenu(rest); break;
            case "scan": Device.Scan(rest); break;
            case "place":
                // Numbers are read in the invariant culture, so decimals use a dot, as in "place
                // 45.5 9.2"; fewer than two numbers throws.
                var at = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                Geolocation.CurrentLocation = new Location(at[0], at[1]);
                break;
            case "push":
                // a data message: each value as text (an object or array as its JSON)
                Device.ReceiveMessage(JsonDocument.Parse(rest).RootElement.EnumerateObject()
                    .ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText()));
                break;
            case "notification": Device.TapNotification(rest); break;
            case "contact":
                var contact = rest.Split(';', 2);
                Device.AddContact(contact[0].Trim(), contact[1].Trim());
                break;
            case "pick": Device.Pick(rest); break;
            case "page":
                // arguments apart by spaces; "…" keeps spaces in one
                var call = Regex.Matches(rest, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
                var answer = Device.Page(call[0], call[1..]);
                if (answer != null) Console.WriteLine("< " + answer);
                break;
            case "dialog": Device.AnswerDialog(rest); break;
            case "back": Device.Back(); break;
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
            case "screen": break;
            // The continue skips the screen print at the end of the loop, so an unknown word shows
            // only the usage.
            default: Console.WriteLine(help); continue;
        }
    }
    catch (Exception e)
    {
        // A failing command is reported by its message alone and the loop goes on; the screen is
        // still printed after it.
        Console.WriteLine("! " + e.Message);
    }
    Show();
}

// Prints the screen, then empties the device's error queue with one line per exception, and ends
// with a blank line between screens.
static void Show()
{
    Console.Write(Device.Screen());
    while (Device.Errors.TryDequeue(out var error))
        Console.WriteLine($"!! app error: {error.GetType().Name}: {error.Message}");
    Console.WriteLine();
}
