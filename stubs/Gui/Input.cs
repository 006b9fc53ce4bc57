/*
 * Stand-in for the GUI toolkit's input and inventory widgets (Gui.Widgets.Input,
 * Gui.Widgets.Inventory), which no registry serves: focus, the text field and its controller, and
 * the slot controller that follows inventories' slot changes, with the slot widgets it serves.
 */
using System;
using System.Collections.Generic;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace Gui.Widgets.Input
{
    public class FocusNode : IDisposable
    {
        public void Dispose() { }
    }

    public class FocusManager
    {
        public FocusNode? PrimaryFocus { get; internal set; }
        public void RequestFocus(FocusNode node) => PrimaryFocus = node;
    }

    public class TextEditingController(string text = "") : IDisposable
    {
        public string Text { get; set; } = text;
        public void Dispose() { }
    }

    public class TextField(TextEditingController controller, FocusNode focusNode, Action<string> onChanged) : Widget
    {
        public TextEditingController Controller { get; } = controller;
        public FocusNode FocusNode { get; } = focusNode;
        public Action<string> OnChanged { get; } = onChanged;
    }
}

namespace Gui.Widgets.Inventory
{
    public sealed record ItemSlotStyle
    {
        public float Size { get; init; } = 48;
        public Vector4 BackgroundColor { get; init; }
        public Vector4 BorderColor { get; init; }
        public Vector4 BorderHoverColor { get; init; }
        public Vector4 HoverColor { get; init; }
        public Rendering.EdgeInsets Padding { get; init; }
    }

    /// <summary>Follows the slot changes of the inventories it watches and tells its listeners.</summary>
    public sealed class SlotController : IDisposable
    {
        private readonly List<IInventory> _watched = new();
        private readonly List<Action> _listeners = new();

        public SlotController(ICoreClientAPI capi)
        {
        }

        public void WatchInventory(IInventory inventory)
        {
            inventory.SlotModified += OnSlotModified;
            _watched.Add(inventory);
        }

        private void OnSlotModified(int slotId)
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }

        public void AddListener(Action listener) => _listeners.Add(listener);
        public void RemoveListener(Action listener) => _listeners.Remove(listener);

        // Nothing starts a drag in the stand-in, so there is none to end.
        public void EndDrag() { }

        public void Dispose()
        {
            foreach (var inventory in _watched) inventory.SlotModified -= OnSlotModified;
            _watched.Clear();
            _listeners.Clear();
        }
    }

    public class SlotGrid(IReadOnlyList<ItemSlot?> slots, SlotController controller, int columns, float size, float spacing) : Widget
    {
        public IReadOnlyList<ItemSlot?> Slots { get; } = slots;
        public SlotController Controller { get; } = controller;
        public int Columns { get; } = columns;
        public float Size { get; } = size;
        public float Spacing { get; } = spacing;
    }

    public class FlatItemSlot(ItemSlot? slot, SlotController controller, ItemSlotStyle? style, IInventory? inventory = null) : Widget
    {
        public ItemSlot? Slot { get; } = slot;
        public SlotController Controller { get; } = controller;
        public ItemSlotStyle? Style { get; } = style;
        public IInventory? Inventory { get; } = inventory;
    }
}
