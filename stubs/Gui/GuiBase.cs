/*
 * Stand-in for the GUI toolkit's window base (namespace Gui), which no registry serves: a GuiDialog
 * that builds its widget tree when it opens, rebuilds dirty states each frame, runs the window's
 * layout callback after each build pass and disposes the tree when it closes. In place of the
 * renderer, Draw gives the window as lines of text.
 */
using System.Collections.Generic;
using System.Linq;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Gestures;
using Gui.Widgets.Input;
using Gui.Widgets.Inventory;
using Gui.Widgets.Scroll;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace Gui;

public class WindowConfig
{
    public Vector2 Size { get; init; }
    public Vector2? Position { get; init; }
    public bool Draggable { get; init; }
    public bool Resizable { get; init; }
}

public abstract class GuiBase(ICoreClientAPI capi) : GuiDialog(capi)
{
    private BuildContext? _root;
    private bool _layoutPending;

    public FocusManager FocusManager { get; } = new();
    public Vector2 WindowPos { get; set; }

    protected abstract WindowConfig CreateWindowConfig();
    protected abstract Widget Build();
    protected virtual void OnShrinkWrapLayoutCompleted() { }

    public override void OnGuiOpened()
    {
        var config = CreateWindowConfig();
        WindowPos = config.Position ?? new Vector2((capi.Render.FrameWidth - config.Size.X) / 2, (capi.Render.FrameHeight - config.Size.Y) / 2);
        _root = BuildContext.Mount(Build(), null);
        _layoutPending = true;
    }

    public override void OnGuiClosed()
    {
        _root?.Unmount();
        _root = null;
        FocusManager.PrimaryFocus = null;
    }

    public override void OnRenderGUI(float deltaTime)
    {
        if (_root == null) return;
        if (_root.RebuildDirty() | _layoutPending) OnShrinkWrapLayoutCompleted();
        _layoutPending = false;
    }

    internal IEnumerable<Widget> MountedWidgets() => _root?.Subtree().Select(e => e.Widget) ?? [];

    /// <summary>The title and position, then the texts, buttons (the filled one marked with *), the
    /// text field and the item slots, in the order of the tree.</summary>
    public List<string> Draw()
    {
        var lines = new List<string> { $"window {GetType().Name} at ({WindowPos.X}, {WindowPos.Y})" + (CaptureAllInputs() ? ", capturing input" : "") };
        if (_root != null) Draw(_root, lines);
        return lines;
    }

    private void Draw(BuildContext element, List<string> lines)
    {
        switch (element.Widget)
        {
            case WindowFrame frame:
                lines.Add($"== {frame.Title} ==");
                break;
            case Text text:
                lines.Add(text.Data);
                break;
            case Button button:
                var label = (button.Child as Text)?.Data;
                lines.Add(button.Variant == ButtonVariant.Filled ? $"[*{label}*]" : $"[{label}]");
                return;
            case TextField field:
                lines.Add($"search: \"{field.Controller.Text}\"" + (FocusManager.PrimaryFocus == field.FocusNode ? " (focused)" : ""));
                return;
            case SlotGrid grid:
                lines.AddRange(grid.Slots.Chunk(grid.Columns).Select(row => string.Join(" ", row.Select(Draw))));
                return;
            case FlatItemSlot slot:
                lines.Add(Draw(slot.Slot));
                return;
            case GridView:
                lines.Add(string.Join(" ", element.Children.Select(c => c.Widget is FlatItemSlot s ? Draw(s.Slot) : "")));
                return;
        }
        foreach (var child in element.Children) Draw(child, lines);
    }

    private static string Draw(ItemSlot? slot) => $"[{slot?.Itemstack?.ToString() ?? " "}]";
}
