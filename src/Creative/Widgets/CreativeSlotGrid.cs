/*
 * Shows the active creative tab's items as a scrollable grid of flat slots. The parent supplies
 * the inventory, a slot controller and the list of slot indices that passed filtering. Each grid
 * position is mapped through that list into the inventory. The state owns one ScrollController
 * that the grid and its scrollbar share, and jumps it to offset 0 whenever a different index list
 * arrives. An empty list shows a no-results message instead of the grid.
 */
using Gui.Core.Scroll;
using Gui.Rendering;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Gestures;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Scroll;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Creative.Widgets;

/// <summary>
/// Scrollable virtualized grid of flat item slots for the active creative tab. Only the
/// requested filtered indices are rendered, as a scrollable grid instead of pages.
/// </summary>
internal class CreativeSlotGrid : StatefulWidget
{
    /// <summary>
    /// SlotSize also serves as the grid's maximum cross-axis extent, so no column is wider than 56
    /// pixels. Spacing puts 4 pixels between rows and between columns.
    /// </summary>
    internal const float SlotSize = 56f;
    internal const float Spacing = 4f;
    internal const float ScrollbarWidth = 12f;

    public CreativeSlotGrid(
        IInventory inventory,
        SlotController controller,
        IReadOnlyList<int> filteredIndices)
        : base(null)
    {
        Inventory = inventory;
        Controller = controller;
        FilteredIndices = filteredIndices;
    }

    public IInventory Inventory { get; }
    public SlotController Controller { get; }
    public IReadOnlyList<int> FilteredIndices { get; }

    public override State CreateState() => new CreativeSlotGridState();
}

internal class CreativeSlotGridState : State<CreativeSlotGrid>
{
    private ScrollController? _scroll;

    public override void InitState()
    {
        base.InitState();
        _scroll = new ScrollController();
    }

    public override void UpdateWidget(CreativeSlotGrid oldWidget)
    {
        // The check compares list references, not contents. A parent that builds a new list
        // holding the same indices still resets to the top, while one that changes the same list
        // in place keeps the old offset.
        base.UpdateWidget(oldWidget);
        // Reset scroll to top when the tab / filter changes — otherwise switching tabs
        // would leave us scrolled to a meaningless offset on the new item list.
        if (!ReferenceEquals(oldWidget.FilteredIndices, Widget.FilteredIndices))
            _scroll!.JumpTo(0);
    }

    public override Widget Build(BuildContext context)
    {
        var theme = Theme.Of(context);
        // The theme's slot style is copied with only its size overridden, so slots here are always
        // 56 pixels whatever the theme's default is.
        var slotStyle = theme.ItemSlotStyle with { Size = CreativeSlotGrid.SlotSize };

        // This early return builds neither the grid nor the scrollbar, so _scroll is attached to
        // nothing while the list is empty.
        if (Widget.FilteredIndices.Count == 0)
        {
            // Empty state — search returned zero matches, or the tab is genuinely empty.
            return new Padding(
                EdgeInsets.All(24f),
                new Text(
                    Lang.Get("playerinvui:creative-noresults"),
                    theme.TextTheme.Label with { Color = theme.ColorScheme.OnSurfaceVariant }));
        }

        // The builder receives a grid position, not an inventory index. With FilteredIndices [3,
        // 17, 42], position 1 renders Inventory[17]. Passing Count as the item count keeps every
        // position inside the list.
        var grid = GridView.Builder(
            (_, index) =>
            {
                var slotIndex = Widget.FilteredIndices[index];
                return new FlatItemSlot(
                    Widget.Inventory[slotIndex],
                    Widget.Controller,
                    slotStyle,
                    inventory: Widget.Inventory);
            },
            Widget.FilteredIndices.Count,
            gridDelegate: new SliverGridDelegateWithMaxCrossAxisExtent(
                maxCrossAxisExtent: CreativeSlotGrid.SlotSize,
                mainAxisSpacing: CreativeSlotGrid.Spacing,
                crossAxisSpacing: CreativeSlotGrid.Spacing),
            controller: _scroll);

        // The scrollbar and the grid are given the same _scroll, which lets the thumb follow the
        // grid's offset.
        return new Scrollbar(
            _scroll!,
            grid,
            position: ScrollbarPosition.Right,
            thickness: CreativeSlotGrid.ScrollbarWidth)
        {
            AutoHide = false,  // keep visible — creative inventory is the kind of list users want a clear position cue for
        };
    }

    public override void Dispose()
    {
        _scroll?.Dispose();
        base.Dispose();
    }
}
