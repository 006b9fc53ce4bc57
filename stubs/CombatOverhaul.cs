/*
 * Stand-in for the compat mod (overhaulliblegacycompat), which no registry serves: its backpack
 * slot metadata interface, and the backpack slot that carries a category code and order.
 */
using Vintagestory.API.Common;

namespace CombatOverhaul.Armor;

public interface IHasSlotBackpackCategory
{
    string BackpackCategoryCode { get; }
    float OrderPriority { get; }
}

public class ItemSlotBackpackCategory(IInventory inventory) : ItemSlot(inventory), IHasSlotBackpackCategory
{
    public string BackpackCategoryCode { get; set; } = "";
    public float OrderPriority { get; set; }
}
