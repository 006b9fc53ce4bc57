using System.Linq;
using PlayerInvUI.Creative;
using PlayerInvUI.Survival;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.Client.NoObf;
using Xunit;

namespace PlayerInvUI.Tests;

/// <summary>One test a job of JOBS.md, through the mod as StartClientSide joins it.</summary>
public class JobTests
{
    /// <summary>
    /// Tabs get indexes 0, 1 and 2 in the order added, and mymod, added first, becomes the current
    /// tab, so a fresh creative window shows the fancy lamp.
    /// </summary>
    private static void AddTabs(ClientMain client)
    {
        client.AddTab("mymod", [new ItemStack("fancy lamp")]);
        client.AddTab("general", [new ItemStack("stone"), new ItemStack("oak log"), new ItemStack("log")]);
        client.AddTab("terrain", [new ItemStack("dirt")]);
    }

    [Fact]
    public void Start_BlocksTheStockDialogAndTakesTheInventoryKey()
    {
        using var game = new Game();

        // With the mod started, the stock dialog refuses to open and never reaches the GUI list.
        Assert.False(game.Client.StockDialog.TryOpen());
        Assert.True(new SurvivalInventoryDialog(game.Client).TryOpen());
        Assert.DoesNotContain(game.Client.StockDialog, game.Client.Gui.LoadedGuis);
        // SetMode runs the mode-change listeners; afterwards both keys are handled, yet the stock
        // dialog bound to E stays closed.
        game.Client.SetMode(EnumGameMode.Creative);
        Assert.True(game.Press("Ctrl+F"));
        Assert.True(game.Press("E"));
        Assert.False(game.Client.StockDialog.IsOpened());
    }

    [Fact]
    public void InventoryKey_TogglesTheWindowOfTheMode()
    {
        using var game = new Game(EnumGameMode.Guest);

        Assert.True(game.Press("E"));
        var survival = Assert.Single(game.Client.OpenWindows);
        Assert.IsType<SurvivalInventoryDialog>(survival);
        game.Press("E");
        Assert.Empty(game.Client.OpenWindows);
        // Setting WorldData directly runs no listeners; the window is still chosen by the mode at
        // each press, and survival gets back the same dialog as guest.
        game.Client.Player.WorldData.CurrentGameMode = EnumGameMode.Survival;
        game.Press("E");
        Assert.Same(survival, Assert.Single(game.Client.OpenWindows));
        game.Press("E");

        game.Client.Player.WorldData.CurrentGameMode = EnumGameMode.Creative;
        game.Press("E");
        Assert.IsType<CreativeInventoryDialog>(Assert.Single(game.Client.OpenWindows));
        game.Press("E");

        game.Client.Player.WorldData.CurrentGameMode = EnumGameMode.Spectator;
        Assert.False(game.Press("E"));
        Assert.Empty(game.Client.OpenWindows);
    }

    [Fact]
    public void SurvivalWindow_ShowsBackpackAndCraftingAndRedrawsOnSlotChange()
    {
        using var game = new Game(start: false);
        // The compat mod must be enabled before LoadMod, so the Game is built without starting the
        // mod.
        game.Client.ModLoader.EnabledMods.Add("overhaulliblegacycompat");
        game.Client.LoadMod(new PlayerInventoryModSystem());
        // Backpack slot 0 is one of the four bag slots and is not drawn, and slot 4 is the first
        // content slot; crafting slot 4 is the grid's middle and 9 its output.
        game.Client.Put("backpack", 0, new ItemStack("linen bag"));
        game.Client.Put("backpack", 4, new ItemStack("stick", 12));
        game.Client.Put("craftinggrid", 4, new ItemStack("flint", 2));
        game.Client.Put("craftinggrid", 9, new ItemStack("knife"));

        game.Press("E");

        Assert.Equal(["hand action stopped", "sent open craftinggrid", "sent open backpack"], game.LogSince(0));
        var shown = game.Show();
        Assert.Contains("== Inventory and Crafting ==\nBackpack\n[12 stick] [ ] [ ] [ ] [ ] [ ]\n[ ] [ ] [ ] [ ] [ ] [ ]\n[ ] [ ] [ ] [ ] [ ] [ ]\n", shown);
        Assert.DoesNotContain("linen bag", shown);
        Assert.Contains("Crafting\n[ ] [ ] [ ]\n[ ] [2 flint] [ ]\n[ ] [ ] [ ]\n[1 knife]", shown);

        // The slot's category is read again only when a slot change redraws the backpack.
        game.Client.SetCategory(5, "tools", 1);
        game.Client.Put("backpack", 5, new ItemStack("flint", 3));
        game.Client.RunFrame();
        // Slot 5 now shows under its category heading, so the main grid keeps 17 slots and its
        // last row has five cells.
        Assert.Contains("[ ] [ ] [ ] [ ] [ ]\nslotcategory-tools\n[3 flint]\nCrafting", game.Show());
    }

    [Fact]
    public void ClosingSurvival_MovesCraftingItemsAwayDropsTheRestThenSendsClose()
    {
        using var game = new Game();
        // Slots 5 to 21 get full stacks of stone and slot 4 gets 60 sticks, so the backpack has
        // room only for four more sticks.
        for (var slot = 5; slot < 22; slot++) game.Client.Put("backpack", slot, new ItemStack("stone", 64));
        game.Client.Put("backpack", 4, new ItemStack("stick", 60));
        game.Client.Put("craftinggrid", 0, new ItemStack("stick", 10));
        game.Client.Put("craftinggrid", 1, new ItemStack("flint", 1));
        game.Press("E");
        var start = game.Client.Log.Count;

        game.Client.CloseWindow();

        // The ten sticks first fill slot 4 from 60 to 64, a move of 4; with no empty content slot
        // left, the other 6 sticks and the flint are dropped, and only then are the closes sent.
        Assert.Equal([
            "sent move 4 craftinggrid[0] -> backpack[4]",
            "dropped 6 stick from craftinggrid[0]",
            "dropped 1 flint from craftinggrid[1]",
            "sent close craftinggrid",
            "sent close backpack"], game.LogSince(start));
        Assert.Equal(64, game.Client.Player.InventoryManager.Backpack[4].StackSize);
        Assert.All(game.Client.Player.InventoryManager.CraftingGrid, slot => Assert.True(slot.Empty));
    }

    [Fact]
    public void CreativeWindow_ShowsOrderedTabsItemsCountAndCrafting()
    {
        using var game = new Game(EnumGameMode.Creative);
        AddTabs(game.Client);
        // Added in the game domain, so this tab shows as General while the untranslated tabs show
        // their keys.
        Lang.Add("tabname-general", "General");

        game.Press("E");

        Assert.Equal(["hand action stopped", "sent open creative", "sent open craftinggrid"], game.LogSince(0));
        // Vanilla and mod tabs sit under separate headings, and the current tab, mymod, is marked
        // with asterisks.
        Assert.Equal(
            "window CreativeInventoryDialog at (417.5, 197.5)\n== Creative Inventory ==\n" +
            "Vanilla\n[General]\n[tabname-terrain]\nMods\n[*tabname-mymod*]\n" +
            "search: \"\"\n1 results\n[1 fancy lamp]\n" +
            "Crafting\n[ ] [ ] [ ]\n[ ] [ ] [ ]\n[ ] [ ] [ ]\n[ ]", game.Show());
        var start = game.Client.Log.Count;
        game.Press("E");
        Assert.Equal(["sent close creative", "sent close craftinggrid"], game.LogSince(start));
    }

    [Fact]
    public void TabClick_ShowsThatTabAndMovesTheHighlight()
    {
        using var game = new Game(EnumGameMode.Creative);
        AddTabs(game.Client);
        game.Press("E");

        Assert.True(game.Client.Click("tabname-general"));
        game.Client.RunFrame();

        var shown = game.Show();
        Assert.Contains("[*tabname-general*]\n[tabname-terrain]\nMods\n[tabname-mymod]", shown);
        Assert.Contains("3 results\n[1 stone] [1 oak log] [1 log]", shown);
    }

    [Fact]
    public void Search_FiltersWhenTheCacheIsReadyThenOneSecondAfterTyping()
    {
        using var game = new Game(EnumGameMode.Creative);
        AddTabs(game.Client);
        game.Client.Player.InventoryManager.Creative.SetTab(1);

        // No frame has run yet, so the search cache ordered on open is not in.
        game.Client.PressKey("E");
        game.Client.Type("log");
        // Wait runs a frame about every 20 ms; after 0.3 s the log filter already shows, with the
        // exact name ranked before oak log.
        game.Client.Wait(0.3);
        Assert.Contains("search: \"log\"\n2 results\n[1 log] [1 oak log]", game.Show());

        // After another keystroke the old two results stay for 0.5 s, and only a further second
        // later does logx apply and match nothing.
        game.Client.Type("x");
        game.Client.Wait(0.5);
        Assert.Contains("search: \"logx\"\n2 results", game.Show());
        game.Client.Wait(1.0);
        Assert.Contains("0 results\nNo items match the search", game.Show());
    }

    [Fact]
    public void SearchShortcut_OpensCreativeAndFocusesTheSearchField()
    {
        using var game = new Game();
        // In survival mode the search shortcut is not handled and opens nothing.
        Assert.False(game.Press("Ctrl+F"));
        Assert.Empty(game.Client.OpenWindows);

        game.Client.SetMode(EnumGameMode.Creative);
        AddTabs(game.Client);
        Assert.True(game.Press("Ctrl+F"));

        var shown = game.Show();
        Assert.StartsWith("window CreativeInventoryDialog at (417.5, 197.5), capturing input", shown);
        Assert.Contains("search: \"\" (focused)", shown);
    }

    [Fact]
    public void CreativeWithoutServerInventory_ShowsTheMessage()
    {
        using var game = new Game(EnumGameMode.Creative);

        // With no tab sent, GetOwnInventory returns null for creative, so the window shows the
        // message and only the crafting grid is opened.
        game.Press("E");

        Assert.Contains("== Creative Inventory ==\nServer did not provide a creative inventory", game.Show());
        Assert.Equal(["hand action stopped", "sent open craftinggrid"], game.LogSince(0));
    }

    [Fact]
    public void ModeChange_ReplacesTheOpenWindow()
    {
        using var game = new Game();
        AddTabs(game.Client);
        game.Press("E");

        game.Client.SetMode(EnumGameMode.Creative);
        Assert.IsType<CreativeInventoryDialog>(Assert.Single(game.Client.OpenWindows));

        game.Client.SetMode(EnumGameMode.Spectator);
        Assert.Empty(game.Client.OpenWindows);
    }

    [Fact]
    public void Unload_ClosesWindowsAndLetsTheStockDialogOpen()
    {
        // Not in a using block, since the test unloads the mod itself.
        var game = new Game();
        game.Press("E");

        game.Client.UnloadMod();

        Assert.Empty(game.Client.OpenWindows);
        // LogSince(3) skips the three lines written on opening: the stopped hand action and the
        // two open packets.
        Assert.Equal(["sent close craftinggrid", "sent close backpack"], game.LogSince(3));
        Assert.True(game.Client.StockDialog.TryOpen());
    }
}
