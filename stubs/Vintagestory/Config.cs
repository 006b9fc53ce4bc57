/*
 * Stand-in for the game's Vintagestory.API.Config: the translation table and the inventory class
 * names. Keys are stored with their domain; a key asked for without one is the game's.
 */
using System.Collections.Generic;

namespace Vintagestory.API.Config;

public static class Lang
{
    private static readonly Dictionary<string, string> Entries = new();

    public static void Clear() => Entries.Clear();

    public static void Add(string key, string text, string domain = "game") =>
        Entries[key.Contains(':') ? key : domain + ":" + key] = text;

    /// <summary>The translation with the arguments filled in; an unknown key comes back as it is.</summary>
    public static string Get(string key, params object[] args) =>
        Entries.TryGetValue(key.Contains(':') ? key : "game:" + key, out var text) ? string.Format(text, args) : key;
}

public static class GlobalConstants
{
    public const string backpackInvClassName = "backpack";
    public const string craftingInvClassName = "craftinggrid";
    public const string creativeInvClassName = "creative";
}
