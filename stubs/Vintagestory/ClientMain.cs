/*
 * Stand-in for the game client (Vintagestory.Client.NoObf), which is not rebuilt: ClientMain is the
 * world and the client API in one, with the player, their inventories, the server's creative
 * inventory and the stock inventory dialog. It also carries the host's operations (set the mode,
 * add a tab, put a stack, press a key, run a frame, load and unload a mod) so that the example
 * and the tests play the game the same way. What the game does that a person would see (packets
 * sent, items dropped, warnings) goes to Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CombatOverhaul.Armor;
using Gui;
using Gui.Widgets.Basic;
using Gui.Widgets.Events;
using Gui.Widgets.Gestures;
using Gui.Widgets.Input;
using Newtonsoft.Json;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace Vintagestory.Client.NoObf;

public class ClientEventManager
{
    public List<Action> OnPlayerModeChange = new();
}

public class GuiDialogInventory(ICoreClientAPI capi) : GuiDialog(capi)
{
}

public class PlayerWorldData
{
    public EnumGameMode CurrentGameMode { get; set; } = EnumGameMode.Survival;
}

public class EntityPlayer(Action<string> log)
{
    public bool TryStopHandAction(bool forceStop, EnumItemUseCancelReason cancelReason)
    {
        log("hand action stopped");
        return true;
    }
}

public class ClientPlayer
{
    public ClientPlayer(Action<string> log)
    {
        Entity = new EntityPlayer(log);
        InventoryManager = new PlayerInventoryManager(log);
    }

    public PlayerWorldData WorldData { get; } = new();
    public EntityPlayer Entity { get; }
    public PlayerInventoryManager InventoryManager { get; }
}

public class PlayerInventoryManager
{
    private readonly Action<string> _log;

    public PlayerInventoryManager(Action<string> log)
    {
        _log = log;
        // Four bag slots, then the backpack's content slots.
        for (var i = 0; i < 4 + 18; i++) Backpack.Slots.Add(new ItemSlotBackpackCategory(Backpack));
        // Nine inputs, then the output.
        for (var i = 0; i < 10; i++) CraftingGrid.Slots.Add(new ItemSlot(CraftingGrid));
    }

    public InventoryBase Backpack { get; } = new(GlobalConstants.backpackInvClassName);
    public InventoryBase CraftingGrid { get; } = new(GlobalConstants.craftingInvClassName);
    public CreativeInventory Creative { get; } = new();

    /// <summary>The player has a creative inventory only once the server has sent a tab.</summary>
    public IInventory? GetOwnInventory(string className) => className switch
    {
        GlobalConstants.backpackInvClassName => Backpack,
        GlobalConstants.craftingInvClassName => CraftingGrid,
        GlobalConstants.creativeInvClassName when Creative.CreativeTabs.Tabs.Count > 0 => Creative,
        _ => null
    };

    /// <summary>Moves the slot's stack into the backpack's content slots, onto the same item first,
    /// then into empty slots; returns one packet a move, or null when nothing moved.</summary>
    public object[]? TryTransferAway(ItemSlot sourceSlot, ref ItemStackMoveOperation op, bool onlyPlayerInventory, bool slotNotifyEffect)
    {
        var stack = sourceSlot.Itemstack;
        if (stack == null) return null;
        var content = Backpack.Slots.Skip(4).ToList();
        var targets = content.Where(s => s.Itemstack?.Name == stack.Name).Concat(content.Where(s => s.Empty)).ToList();
        var packets = new List<object>();
        var left = Math.Min(op.RequestedQuantity, stack.StackSize);
        foreach (var target in targets)
        {
            var moved = Math.Min(left, ItemStack.MaxStackSize - target.StackSize);
            if (moved <= 0) continue;
            target.Itemstack ??= new ItemStack(stack.Name, 0, stack.Description);
            target.Itemstack.StackSize += moved;
            stack.StackSize -= moved;
            left -= moved;
            packets.Add($"move {moved} {Where(sourceSlot)} -> {Backpack.Where(target)}");
            target.MarkDirty();
        }
        if (stack.StackSize == 0) sourceSlot.Itemstack = null;
        sourceSlot.MarkDirty();
        return packets.Count > 0 ? packets.ToArray() : null;
    }

    public void DropAllInventoryItems(IInventory inventory)
    {
        foreach (var slot in inventory.Where(s => !s.Empty))
        {
            _log($"dropped {slot.Itemstack} from {Where(slot)}");
            slot.Itemstack = null;
            slot.MarkDirty();
        }
    }

    private static string Where(ItemSlot slot) => (slot.Inventory as InventoryBase)?.Where(slot) ?? "?";
}

/// <summary>The server's creative inventory as the game holds it: tabs, each with its slots and the
/// search cache that CreateSearchCache fills; the inventory's slots are the current tab's.</summary>
public class CreativeInventory() : InventoryBase(GlobalConstants.creativeInvClassName)
{
    public CreativeTabsHolder CreativeTabs { get; } = new();
    protected override IReadOnlyList<ItemSlot> VisibleSlots => CreativeTabs.CurrentTab?.Slots ?? Slots;

    public void SetTab(int tabIndex) => CreativeTabs.CurrentTab = CreativeTabs.Tabs.First(t => t.Index == tabIndex);
}

public class CreativeTabsHolder
{
    public List<CreativeTab> Tabs { get; } = new();
    public CreativeTab? CurrentTab { get; set; }

    /// <summary>Slot index to item name (SearchCacheNames) and to the lowercased extended search
    /// text, description then name (SearchCache), for every slot that holds an item.</summary>
    public void CreateSearchCache(IWorldAccessor world)
    {
        foreach (var tab in Tabs)
        {
            var filled = tab.Slots.Select((slot, index) => (slot.Itemstack, index)).Where(s => s.Itemstack != null).ToList();
            tab.SearchCacheNames = filled.ToDictionary(s => s.index, s => s.Itemstack!.Name);
            tab.SearchCache = filled.ToDictionary(s => s.index, s => $"{s.Itemstack!.Description} {s.Itemstack.Name}".Trim().ToLowerInvariant());
        }
    }
}

public class CreativeTab(int index, string code)
{
    public int Index { get; } = index;
    public string Code { get; } = code;
    public List<ItemSlot> Slots { get; } = new();
    public Dictionary<int, string>? SearchCache { get; set; }
    public Dictionary<int, string>? SearchCacheNames { get; set; }
}

public class ClientMain : ICoreClientAPI, IWorldAccessor
{
    private readonly ClientEventManager eventManager = new();
    private ModSystem? _mod;

    public ClientMain()
    {
        Lang.Clear();
        Logger = new Logger(Log.Add);
        Network = new NetworkAPI(Log.Add);
        Player = new ClientPlayer(Log.Add);
        StockDialog = new GuiDialogInventory(this);
        Input.RegisterHotKey("inventorydialog", "Open Backpack", GlKeys.E, HotkeyType.GUIOrOtherControls);
        Input.SetHotKeyHandler("inventorydialog", _ => StockDialog.TryOpen());
    }

    public List<string> Log { get; } = new();
    public GuiDialogInventory StockDialog { get; }
    public ClientPlayer Player { get; }
    public IWorldAccessor World => this;
    public InputAPI Input { get; } = new();
    public ModLoader ModLoader { get; } = new();
    public EventAPI Event { get; } = new();
    public Logger Logger { get; }
    public NetworkAPI Network { get; }
    public RenderAPI Render { get; } = new();
    public AssetManager Assets { get; } = new();
    public GuiAPI Gui { get; } = new();

    public IEnumerable<GuiBase> OpenWindows => Gui.LoadedGuis.OfType<GuiBase>().Where(d => d.IsOpened());

    /// <summary>Sets the player's mode and tells the client's listeners, as when the server changes it.</summary>
    public void SetMode(EnumGameMode mode)
    {
        Player.WorldData.CurrentGameMode = mode;
        foreach (var handler in eventManager.OnPlayerModeChange.ToList()) handler();
    }

    public CreativeTab AddTab(string code, IEnumerable<ItemStack> items)
    {
        var creative = Player.InventoryManager.Creative;
        var tab = new CreativeTab(creative.CreativeTabs.Tabs.Count, code);
        foreach (var item in items) tab.Slots.Add(new ItemSlot(creative) { Itemstack = item });
        creative.CreativeTabs.Tabs.Add(tab);
        creative.CreativeTabs.CurrentTab ??= tab;
        return tab;
    }

    public void Put(string inventoryClassName, int slotId, ItemStack stack)
    {
        var slot = Player.InventoryManager.GetOwnInventory(inventoryClassName)![slotId];
        slot.Itemstack = stack;
        slot.MarkDirty();
    }

    public void SetCategory(int backpackSlot, string code, float order)
    {
        var slot = (ItemSlotBackpackCategory)Player.InventoryManager.Backpack[backpackSlot];
        slot.BackpackCategoryCode = code;
        slot.OrderPriority = order;
    }

    /// <summary>Loads the mod's translations from resources/assets/DOMAIN/lang/en.json beside its
    /// assembly, then starts it.</summary>
    public void LoadMod(ModSystem mod)
    {
        var assets = Path.Combine(Path.GetDirectoryName(mod.GetType().Assembly.Location)!, "resources", "assets");
        foreach (var domain in Directory.Exists(assets) ? Directory.GetDirectories(assets) : [])
        {
            var file = Path.Combine(domain, "lang", "en.json");
            if (!File.Exists(file)) continue;
            foreach (var (key, text) in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))!)
                Lang.Add(key, text, Path.GetFileName(domain));
        }
        _mod = mod;
        mod.StartClientSide(this);
    }

    public void UnloadMod()
    {
        _mod?.Dispose();
        _mod = null;
    }

    public bool PressKey(string keys) => Input.Press(KeyCombination.Parse(keys));

    private IEnumerable<T> MountedInOpenWindows<T>() => OpenWindows.SelectMany(w => w.MountedWidgets()).OfType<T>();

    /// <summary>Clicks the first button in an open window whose label is the given text.</summary>
    public bool Click(string label)
    {
        var button = MountedInOpenWindows<Button>().FirstOrDefault(b => (b.Child as Text)?.Data == label);
        button?.OnClicked(new PointerEvent());
        return button != null;
    }

    /// <summary>Clicks the close control of the first open window.</summary>
    public bool CloseWindow()
    {
        var frame = MountedInOpenWindows<WindowFrame>().FirstOrDefault();
        frame?.OnClose?.Invoke();
        return frame != null;
    }

    /// <summary>Types the text into the first open window's text field, one keystroke a character.</summary>
    public bool Type(string text)
    {
        var field = MountedInOpenWindows<TextField>().FirstOrDefault();
        if (field == null) return false;
        foreach (var c in text)
        {
            field.Controller.Text += c;
            field.OnChanged(field.Controller.Text);
        }
        return true;
    }

    /// <summary>One frame: the queued main-thread tasks, then each open dialog's render.</summary>
    public void RunFrame()
    {
        Event.RunMainThreadTasks();
        foreach (var dialog in Gui.LoadedGuis.Where(d => d.IsOpened()).ToList()) dialog.OnRenderGUI(1 / 60f);
    }

    public void Wait(double seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        do
        {
            RunFrame();
            Thread.Sleep(20);
        } while (DateTime.UtcNow < end);
        RunFrame();
    }

    /// <summary>Each open window drawn as text; the stock dialog, which has no content here, by name.</summary>
    public List<string> Show() =>
        Gui.LoadedGuis.Append(StockDialog).Distinct().Where(d => d.IsOpened())
            .SelectMany(d => d is GuiBase w ? w.Draw() : [$"window {d.GetType().Name} (the game's stock dialog)"]).ToList();
}
