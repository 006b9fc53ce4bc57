/*
 * Gathers the native inventory class names for the player's hotbar, backpack, crafting grid,
 * creative and cursor inventories, plus the slot counts and the output index used when mirroring
 * them.
 */
namespace PlayerInvUI.Inventory;

/// <summary>
/// Native inventory class names and mirror layout sizes for the player's inventories.
/// </summary>
internal static class InventoryIds
{
    /// <summary>"hotbar" — Vintage Story's native class name.</summary>
    public const string Hotbar = "hotbar";

    /// <summary>"backpack" — Vintage Story's native class name.</summary>
    public const string Backpack = "backpack";

    /// <summary>"craftinggrid" — Vintage Story's native class name.</summary>
    public const string Crafting = "craftinggrid";

    /// <summary>"creative" — Vintage Story's native class name for the player's personal
    /// creative inventory.</summary>
    public const string Creative = "creative";

    /// <summary>"mouse" — Vintage Story's native cursor-item inventory.</summary>
    public const string Mouse = "mouse";

    // Mirror layout sizes.
    public const int HotbarMirrorSlots = 4;
    public const int CraftingInputSlots = 9;
    /// <summary>
    /// With nine inputs numbered 0 to 8, the value 9 is the first index past them.
    /// </summary>
    public const int CraftingOutputSlot = 9;
}
