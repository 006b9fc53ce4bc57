/*
 * The host's part of a run: reads commands from standard input, one a line, plays each on the
 * stand-in game client, runs one frame and prints what happened. README lists the commands.
 */
using System;
using System.Globalization;
using System.Linq;
using PlayerInvUI;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.Client.NoObf;

// The client's Log grows over the whole run, and it is never cleared between input lines.
var client = new ClientMain();
// This counts the log entries already written out, so each input line prints only the entries it
// added. For example, if the log holds 5 entries after one line and 8 after the next, the second
// line prints entries 6 to 8.
var printed = 0;
string? line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    // Blank lines and lines starting with # are skipped without being echoed.
    if (line.Length == 0 || line.StartsWith('#')) continue;
    Console.WriteLine("> " + line);
    // The line is split at its first space only. "put bag 0 4 stone" gives "put" and "bag 0 4
    // stone", and a line with no space gives an empty rest.
    var words = line.Split(' ', 2);
    var rest = words.Length > 1 ? words[1] : "";
    try
    {
        Run(words[0], rest);
        // A frame runs only when the command succeeded, because a throw skips straight to the
        // catch.
        client.RunFrame();
    }
    catch (Exception ex)
    {
        // The innermost exception's message is reported.
        Console.WriteLine($"  bad line: {ex.GetBaseException().Message}");
    }
    // The log is printed even after a failure, so entries added before the throw still appear.
    foreach (var entry in client.Log.Skip(printed)) Console.WriteLine("  " + entry);
    printed = client.Log.Count;
}

void Run(string command, string rest)
{
    // The split is limited to count pieces, so the last piece keeps any further words, spaces
    // included. Fewer pieces than count throw, but extra words never do.
    string[] Args(int count) => rest.Split(' ', count, StringSplitOptions.RemoveEmptyEntries) is var a && a.Length == count
        ? a : throw new FormatException($"{command} takes {count} arguments");
    // Parsing with the invariant culture means "0.5" is read with a dot on any machine.
    float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    switch (command)
    {
        case "mod": client.ModLoader.EnabledMods.Add(Args(1)[0]); break;
        case "mode": client.SetMode(Enum.Parse<EnumGameMode>(Args(1)[0], true)); break;
        case "tab":
            // The first word names the tab, and the rest is a comma list with one item of each.
            // For example, "Tools axe, saw/sharp" gives axe with no description and saw with
            // "sharp".
            var tab = Args(2);
            // An item is a name, optionally followed by "/" and its description.
            client.AddTab(tab[0], tab[1].Split(',').Select(item => item.Split('/', 2)).Select(item =>
                new ItemStack(item[0].Trim(), 1, item.Length > 1 ? item[1].Trim() : "")));
            break;
        case "put":
            var put = Args(4);
            // The words are read in the order target, slot index, count and item code; "put bag 0
            // 4 stone" puts 4 stone at index 0.
            client.Put(put[0], int.Parse(put[1]), new ItemStack(put[3], int.Parse(put[2])));
            break;
        case "category":
            var category = Args(3);
            client.SetCategory(int.Parse(category[0]), category[1], Number(category[2]));
            break;
        case "lang":
            var lang = Args(2);
            Lang.Add(lang[0], lang[1]);
            break;
        case "start": client.LoadMod(new PlayerInventoryModSystem()); break;
        case "key": Console.WriteLine(client.PressKey(Args(1)[0]) ? "  handled" : "  not handled"); break;
        // click and type take the whole rest, so labels and text may contain spaces.
        case "click": Console.WriteLine(client.Click(rest) ? "  clicked" : "  no such button"); break;
        case "close": Console.WriteLine(client.CloseWindow() ? "  closed" : "  no open window"); break;
        case "type": Console.WriteLine(client.Type(rest) ? "  typed" : "  no text field"); break;
        case "stock": Console.WriteLine(client.StockDialog.TryOpen() ? "  stock dialog opened" : "  stock dialog refused to open"); break;
        case "wait": client.Wait(Number(Args(1)[0])); break;
        case "show":
            var windows = client.Show();
            // When no window is open, a single "no open window" line is printed instead.
            foreach (var shown in windows.DefaultIfEmpty("no open window")) Console.WriteLine("  " + shown);
            break;
        case "unload": client.UnloadMod(); break;
        // Throwing here sends an unknown command to the catch above, which reports it as a bad
        // line.
        default: throw new FormatException($"unknown command '{command}'");
    }
}
