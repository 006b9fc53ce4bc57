/*
 * Backpack section of the survival window: a framed, scrollable slot area. It shows the backpack
 * slots as one flat grid, or, when slots carry category metadata, as one headed grid per category.
 * BackpackPanel holds the inventory and the shared slot controller. Its state regroups the slots
 * on every build and rebuilds whenever the controller reports a slot change. Grouping keeps
 * uncategorized slots first and orders categories by descending priority.
 */
using System;
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Gestures;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Gui.Widgets.Scroll;
using OpenTK.Mathematics;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Survival.Widgets;

internal class BackpackPanel : StatefulWidget
{
    internal const int Columns = 6;
    internal const float SlotSize = 56;
    internal const float SlotSpacing = 4;
    private const int VisibleRows = 7;

    // Slot-area dims: Viewport renders at this size; Content sizes it to the grid's natural width.
    internal const float ContentWidth = Columns * (SlotSize + SlotSpacing) - SlotSpacing;
    internal const float VisibleHeight = VisibleRows * (SlotSize + SlotSpacing) - SlotSpacing;

    // Painted width of the scrollbar.
    internal const float ScrollbarWidth = 8;

    public BackpackPanel(IInventory backpack, SlotController controller) : base()
    {
        Backpack = backpack;
        Controller = controller;
    }

    public IInventory Backpack { get; }
    public SlotController Controller { get; }

    public override State CreateState() => new BackpackPanelState();
}

/// <summary>
/// A null category code marks the uncategorized group, which gets no header.
/// </summary>
internal record SlotGroup(string? CategoryCode, List<ItemSlot> Slots);

internal class BackpackPanelState : State<BackpackPanel>
{
    private ScrollController _scroll = null!;

    public override void InitState()
    {
        base.InitState();
        _scroll = new ScrollController();
        // Paired with RemoveListener in Dispose.
        Widget.Controller.AddListener(HandleSlotChange);
    }

    /// <summary>
    /// An empty SetState only marks the state dirty, so Build runs again and regroups the slots
    /// against their current contents.
    /// </summary>
    private void HandleSlotChange() => this.SetState(() => { });

    public override Widget Build(BuildContext context)
    {
        var theme = Theme.Of(context);
        var groups = GroupSlots(Widget.Backpack);

        // Single group with no category and no header: stock flat grid, no banner overhead.
        Widget grid;
        // GroupSlots always puts the uncategorized group first, so this case means no slot
        // produced a category, for example when the compatibility mod is disabled.
        if (groups.Count == 1 && groups[0].CategoryCode is null)
            grid = new SlotGrid(
                groups[0].Slots,
                Widget.Controller,
                columns: BackpackPanel.Columns,
                size: BackpackPanel.SlotSize,
                spacing: BackpackPanel.SlotSpacing
            );
        else
        {
            var groupWidgets = new List<Widget>();
            foreach (var group in groups)
            {
                // Header text comes from the language key slotcategory- plus the code; the
                // uncategorized group gets no header.
                if (group.CategoryCode is not null)
                    groupWidgets.Add(new Padding(EdgeInsets.Only(0, 6, 0, 0),
                        new Text(Lang.Get($"slotcategory-{group.CategoryCode}"),
                            theme.TextTheme.Label with { Color = theme.ColorScheme.OnSurfaceVariant }),
                        null));

                // Skips empty groups, such as the uncategorized one when every slot has a
                // category, so no zero-height grid is added.
                if (group.Slots.Count > 0)
                    groupWidgets.Add(new SlotGrid(
                        group.Slots,
                        Widget.Controller,
                        columns: BackpackPanel.Columns,
                        size: BackpackPanel.SlotSize,
                        spacing: BackpackPanel.SlotSpacing
                    ));
            }

            grid = new Column(8, MainAxisAlignment.Start, CrossAxisAlignment.Start,
                MainAxisSize.Min, groupWidgets);
        }

        // Viewport is 356 + 4 gutter + 8 bar = 368 wide, 416 tall. Container insets the Scrollbar
        // 8px and paints the bg/border/shadow.
        return new Container(
            style: new BoxStyle
            {
                Color = theme.ColorScheme.SurfaceLow,
                BorderThickness = 1,
                BorderColor = theme.ColorScheme.OutlineVariant,
                BoxShadows = [new BoxShadow(new Vector4(0.04f, 0.03f, 0.02f, 0.4f), new Vector2(0, 2), 10)],
                Padding = EdgeInsets.All(8)
            },
            child: new Column(
                spacing: 12,
                children:
                [
                    new Text(Lang.Get("Backpack"), theme.TextTheme.Label),

                    // Width = 368. Height = 416.
                    new SizedBox(
                        width: BackpackPanel.ContentWidth + BackpackPanel.ScrollbarWidth + 4,
                        height: BackpackPanel.VisibleHeight,
                        child: new Scrollbar(
                            _scroll,
                            new SingleChildScrollView(
                                grid,
                                _scroll
                            ),
                            position: ScrollbarPosition.Right,
                            thickness: BackpackPanel.ScrollbarWidth,
                            trackPadding: 4
                        ))
                ]
            )
        );
    }

    private static List<SlotGroup> GroupSlots(IInventory? inv)
    {
        // No inventory passed; return a single empty group.
        if (inv is null)
            return [new SlotGroup(null, [])];

        var ungrouped = new List<ItemSlot>();
        // Categories are kept in a list searched linearly, so slots within a category stay in
        // inventory order.
        var grouped = new List<(float order, string code, List<ItemSlot> slots)>();

        // Start at index 4 (the first backpack slot).
        for (var i = 4; i < inv.Count; i++)
        {
            var slot = inv[i];
            if (slot is null) continue;

            if (OverhaulLibCompat.IsAvailable && OverhaulLibCompat.TryGetCategory(slot, out var code, out var order))
            {
                var existing = false;
                for (int j = 0; j < grouped.Count; j++)
                {
                    if (grouped[j].code == code)
                    {
                        grouped[j].slots.Add(slot);
                        existing = true;
                        break;
                    }
                }

                // A category's sort order comes from the first slot seen with that code; the
                // orders of later slots are ignored.
                if (!existing)
                    grouped.Add((order, code, [slot]));
            }
            else
            {
                ungrouped.Add(slot);
            }
        }

        // Sorts in descending order: groups with order 3 and 1 come out as 3 then 1. List.Sort is
        // not stable, so categories with equal order may appear in any order.
        grouped.Sort((a, b) => Math.Sign(b.order - a.order));

        // Uncategorized slots always come first, even when empty, and the flat-grid check in Build
        // relies on this.
        List<SlotGroup> result = new() { new SlotGroup(null, ungrouped) };
        foreach (var (order, code, slots) in grouped)
            result.Add(new SlotGroup(code, slots));

        return result;
    }

    public override void Dispose()
    {
        // Releases the listener added in InitState before disposing the scroll controller that the
        // Scrollbar used.
        Widget.Controller.RemoveListener(HandleSlotChange);
        _scroll.Dispose();
        base.Dispose();
    }
}
