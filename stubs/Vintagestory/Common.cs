/*
 * Stand-in for the game's Vintagestory.API.Common (the game is not rebuilt): mod systems, the
 * enums the mod passes on, item stacks, slots and inventories with change notices, the move
 * operation and the worker thread pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Vintagestory.API.Client;
using Vintagestory.Client.NoObf;

namespace Vintagestory.API.Common;

public abstract class ModSystem
{
    public virtual void StartClientSide(ICoreClientAPI api) { }
    public virtual void Dispose() { }
}

public enum EnumGameMode { Guest, Survival, Creative, Spectator }
public enum EnumItemUseCancelReason { OpenedGui }
public enum EnumMouseButton { Left }
public enum EnumModifierKey { }
public enum EnumMergePriority { AutoMerge }

public delegate bool ActionConsumable<T>(T t);

public interface IWorldAccessor
{
    ClientPlayer Player { get; }
}

/// <summary>The game's own worker threads, apart from the .NET thread pool.</summary>
public static class TyronThreadPool
{
    public static void QueueTask(Action action, string code) => new Thread(() => action()) { IsBackground = true, Name = code }.Start();
}

/// <summary>A stack of one item, named as the player sees it; the description adds to the game's
/// extended search text.</summary>
public class ItemStack(string name, int stackSize = 1, string description = "")
{
    public const int MaxStackSize = 64;

    public string Name { get; } = name;
    public string Description { get; } = description;
    public int StackSize { get; set; } = stackSize;

    public bool MatchesSearchText(IWorldAccessor world, string text) =>
        Name.Contains(text, StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{StackSize} {Name}";
}

public class ItemSlot(IInventory inventory)
{
    public IInventory Inventory { get; } = inventory;
    public ItemStack? Itemstack { get; set; }
    public bool Empty => Itemstack == null;
    public int StackSize => Itemstack?.StackSize ?? 0;

    public void MarkDirty() => (Inventory as InventoryBase)?.OnSlotModified(this);
}

public interface IInventory : IEnumerable<ItemSlot>
{
    string ClassName { get; }
    int Count { get; }
    ItemSlot this[int slotId] { get; }
    event Action<int>? SlotModified;
    object Open(ClientPlayer player);
    object Close(ClientPlayer player);
}

public class InventoryBase(string className) : IInventory
{
    public string ClassName { get; } = className;
    public List<ItemSlot> Slots { get; } = new();
    protected virtual IReadOnlyList<ItemSlot> VisibleSlots => Slots;
    public int Count => VisibleSlots.Count;
    public ItemSlot this[int slotId] => VisibleSlots[slotId];
    public event Action<int>? SlotModified;

    public object Open(ClientPlayer player) => "open " + ClassName;
    public object Close(ClientPlayer player) => "close " + ClassName;
    public void OnSlotModified(ItemSlot slot) => SlotModified?.Invoke(Slots.IndexOf(slot));
    public string Where(ItemSlot slot) => $"{ClassName}[{Slots.IndexOf(slot)}]";

    public IEnumerator<ItemSlot> GetEnumerator() => VisibleSlots.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class ItemStackMoveOperation
{
    public ItemStackMoveOperation(IWorldAccessor world, EnumMouseButton mouseButton, EnumModifierKey modifiers,
        EnumMergePriority currentPriority, int requestedQuantity) => RequestedQuantity = requestedQuantity;

    public int RequestedQuantity { get; }
    public ClientPlayer? ActingPlayer { get; set; }
}
