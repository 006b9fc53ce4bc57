/*
 * Reads optional slot category metadata for the backpack panel. Init records once whether the
 * compatibility mod is enabled, and TryGetCategory turns a slot into a category code and sort
 * order, or reports that it has none.
 */
using CombatOverhaul.Armor;
using HarmonyLib;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace PlayerInvUI;

/// <summary>
/// Detects the soft-required OverhaulLib compatibility helper and reads its
/// <see cref="IHasSlotBackpackCategory"/> slot metadata. When the helper is absent or a slot is
/// plain, the backpack panel falls back to the stock single flat grid.
/// </summary>
internal static class OverhaulLibCompat
{
    internal const string ModId = "overhaulliblegacycompat";

    internal static bool IsAvailable { get; private set; }

    internal static void Init(ICoreClientAPI api)
    {
        IsAvailable = api.ModLoader.IsModEnabled(ModId);
    }

    /// <summary>
    /// Succeeds only when the slot implements the category interface and its code is not the empty
    /// string; every other slot stays ungrouped.
    /// </summary>
    internal static bool TryGetCategory(ItemSlot slot, out string code, out float order)
    {
        if (slot is IHasSlotBackpackCategory cat && cat.BackpackCategoryCode is not "")
        {
            code = cat.BackpackCategoryCode;
            order = cat.OrderPriority;
            return true;
        }

        code = "";
        order = default;
        return false;
    }
}
