/*
 * For each non-empty slot, builds a move operation for the whole stack on behalf of the local
 * player and asks the player's inventory manager to move it elsewhere. Any packets produced are
 * sent to the server. Dropping runs only after every slot has been tried, so it affects just the
 * items that stayed in the grid.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace PlayerInvUI.Inventory;

/// <summary>
/// Clean-up helpers for the hand-crafting grid: items left in it are put back
/// in the player's inventory, and whatever doesn't fit is dropped.
/// </summary>
internal static class CraftingGridCleanup
{
    /// <summary>
    /// Transfer every item still sitting in the given crafting grid to the
    /// player's inventory, then drop whatever remains.
    /// </summary>
    public static void TransferOrDrop(IInventory craftingInv, ICoreClientAPI capi)
    {
        var player = capi.World.Player;

        foreach (ItemSlot slot in craftingInv)
        {
            if (slot.Empty) continue;
            // The requested quantity is the slot's full StackSize, with automatic merging, so a
            // single attempt tries to move the whole stack.
            var op = new ItemStackMoveOperation(capi.World, EnumMouseButton.Left, default, EnumMergePriority.AutoMerge, slot.StackSize) { ActingPlayer = player };
            var packets = player.InventoryManager.TryTransferAway(slot, ref op, true, false);
            // The call may return null, and the guard skips sending in that case.
            if (packets != null)
            {
                foreach (var pk in packets)
                    capi.Network.SendPacketClient(pk);
            }
        }

        // Runs once after the loop, over the whole grid, including slots that were already empty.
        player.InventoryManager.DropAllInventoryItems(craftingInv);
    }
}
