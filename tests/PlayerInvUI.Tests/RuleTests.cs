/*
 * Search tests build the accessor's cache first through BuiltAccessor and compare result slots by
 * item name; the backpack and mode tests go through Game and read the drawn window or the log.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PlayerInvUI.Inventory;
using Vintagestory.API.Common;
using Vintagestory.Client.NoObf;
using Xunit;

namespace PlayerInvUI.Tests;

/// <summary>The rules the jobs rest on: search ranking, tab ordering, backpack grouping, mode changes.</summary>
public class RuleTests
{
    private static string[] Names(ClientMain client, IEnumerable<int> slots) =>
        slots.Select(i => client.Player.InventoryManager.Creative[i].Itemstack!.Name).ToArray();

    /// <summary>An accessor on the player's creative inventory once the game's search cache is built.</summary>
    private static CreativeInvAccessor BuiltAccessor(ClientMain client)
    {
        var accessor = new CreativeInvAccessor(client.Player.InventoryManager.Creative, client);
        var ready = false;
        accessor.OnSearchCacheReady = () => ready = true;
        accessor.Filter(null);
        // Each poll runs a frame so queued main-thread tasks run before ready is read; the wait
        // gives up after 5000 ms and fails the test.
        Assert.True(SpinWait.SpinUntil(() => { client.RunFrame(); return ready; }, 5000));
        return accessor;
    }

    [Fact]
    public void Filter_RanksByWhereTheNameHitsThenExtendedOnlyHits()
    {
        var client = new ClientMain();
        var tab = client.AddTab("general", [
            new ItemStack("firelog"), new ItemStack("stone"), new ItemStack("logger"), new ItemStack("saw", 1, "cuts logs"),
            new ItemStack("oak log pile"), new ItemStack("axe", 1, "logging tool"), new ItemStack("oak log"),
            new ItemStack("log pile"), new ItemStack("Log")]);
        var accessor = BuiltAccessor(client);

        // The query is matched with spaces trimmed and case ignored: the exact name first, then
        // names where log is a whole word, then logger and firelog where it is part of a word,
        // then axe and saw whose only hit is in the description; stone matches nothing.
        Assert.Equal(["Log", "log pile", "oak log", "oak log pile", "logger", "firelog", "axe", "saw"],
            Names(client, accessor.Filter(" LOG ")));
    }

    [Fact]
    public void Filter_MatchesThroughItemStackWhereNamesAreNotCached()
    {
        var client = new ClientMain();
        var tab = client.AddTab("general", [new ItemStack("log"), new ItemStack("stone"), new ItemStack("oak log"), new ItemStack("flint")]);
        var accessor = BuiltAccessor(client);

        // Slot 2 loses its cached name, yet oak log is still found, now ahead of log; a blank
        // query returns every slot in slot order.
        tab.SearchCacheNames!.Remove(2);
        accessor.CurrentTabIndex = tab.Index;
        Assert.Equal(["oak log", "log"], Names(client, accessor.Filter("log")));
        Assert.Equal([0, 1, 2, 3], accessor.Filter("  "));

        // With no name cache at all, the hits come back in slot order.
        tab.SearchCacheNames = null;
        accessor.CurrentTabIndex = tab.Index;
        Assert.Equal(["log", "oak log"], Names(client, accessor.Filter("log")));
    }

    [Fact]
    public void ApplyOrdering_ListedTabsByListOrderUnlistedAtOne()
    {
        var client = new ClientMain();
        CreativeTabSnapshot[] tabs = [new(0, "mymod", "My Mod", 0), new(1, "items", "Items", 0), new(2, "general", "General", 0), new(3, "terrain", "Terrain", 0)];

        var ordered = CreativeTabsConfig.ApplyOrdering(client, tabs);

        // Listed tabs follow the config's order and the unlisted items tab comes last, with the
        // vanilla flags and top paddings expected from that config.
        Assert.Equal(["general", "mymod", "terrain", "items"], ordered.Select(t => t.Code));
        Assert.Equal([true, false, true, true], ordered.Select(t => t.IsVanilla));
        Assert.Equal([0, 0, 10, 10], ordered.Select(t => t.PaddingTop));

        // Without the config asset no tab counts as vanilla.
        client.Assets.Files.Remove("config/creativetabs.json");
        Assert.All(CreativeTabsConfig.ApplyOrdering(client, tabs), t => Assert.False(t.IsVanilla));
    }

    private static string ShowBackpack(bool compatMod)
    {
        using var game = new Game(start: false);
        if (compatMod) game.Client.ModLoader.EnabledMods.Add("overhaulliblegacycompat");
        game.Client.LoadMod(new PlayerInventoryModSystem());
        game.Client.Put("backpack", 4, new ItemStack("stick"));
        game.Client.Put("backpack", 5, new ItemStack("axe"));
        game.Client.Put("backpack", 6, new ItemStack("bread"));
        game.Client.Put("backpack", 7, new ItemStack("knife"));
        game.Client.SetCategory(5, "tools", 1);
        game.Client.SetCategory(6, "food", 3);
        game.Client.SetCategory(7, "tools", 5);
        game.Press("E");
        var shown = game.Show();
        // Cuts the drawing from the Backpack heading up to the Crafting heading.
        return shown[shown.IndexOf("Backpack")..shown.IndexOf("\nCrafting\n")];
    }

    [Fact]
    public void Backpack_GroupsByCategoryOnlyWithTheCompatMod()
    {
        Assert.StartsWith("Backpack\n[1 stick] [1 axe] [1 bread] [1 knife] [ ] [ ]\n", ShowBackpack(false));

        // With the compat mod the three categorized slots leave the grid, which keeps 15 slots as
        // rows of 6, 6 and 3, and food shows before tools, with the axe before the knife.
        Assert.Equal(
            "Backpack\n[1 stick] [ ] [ ] [ ] [ ] [ ]\n[ ] [ ] [ ] [ ] [ ] [ ]\n[ ] [ ] [ ]\n" +
            "slotcategory-food\n[1 bread]\nslotcategory-tools\n[1 axe] [1 knife]", ShowBackpack(true));
    }

    [Fact]
    public void ModeChange_SameModeTwiceDoesNothing()
    {
        using var game = new Game();
        game.Client.SetMode(EnumGameMode.Survival);
        game.Press("E");
        var start = game.Client.Log.Count;

        // Setting the mode already in force leaves the window open and writes nothing to the log.
        game.Client.SetMode(EnumGameMode.Survival);

        Assert.Single(game.Client.OpenWindows);
        Assert.Empty(game.LogSince(start));
    }
}
