/*
 * Builds the hand-crafting panel from a crafting inventory, treating slots 0 to 8 as the 3×3
 * inputs and slot 9 as the result. Slots are read again on every Build, because the widget holds
 * no state and is rebuilt by its parent. The input grid and the result slot both get the same
 * controller instance, so slot interaction in this panel goes through the controller the parent
 * also gives the backpack panel.
 */
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;
using PlayerInvUI.Inventory;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Survival.Widgets;

/// <summary>
/// Hand-crafting grid panel: title + 3×3 input grid + result slot.
/// Shares the same <see cref="SlotController"/> as the backpack panel.
/// </summary>
internal class CraftingPanel : StatelessWidget
{
    /// <summary>Number of columns in the input grid.</summary>
    private const int Columns = 3;

    /// <summary>Slot rendering size in logical pixels.</summary>
    private const float SlotSize = 56f;

    /// <summary>Gap between adjacent grid cells.</summary>
    private const float SlotSpacing = 4f;

    public CraftingPanel(IInventory crafting, SlotController controller)
        : base(null)
    {
        Crafting = crafting;
        Controller = controller;
    }

    public IInventory Crafting { get; }
    public SlotController Controller { get; }

    public override Widget Build(BuildContext context)
    {
        // 9 inputs: slot[0..8]; result: slot[9]
        var inputs = ReadInputs(Crafting);
        // The property pattern fails on a null inventory as well as on a short one, so a Count of
        // exactly 9 gives a null result slot rather than an out-of-range read.
        ItemSlot? result = Crafting is { Count: > InventoryIds.CraftingOutputSlot } ? Crafting[InventoryIds.CraftingOutputSlot] : null;

        var theme = Theme.Of(context);
        var cs = theme.ColorScheme;
        // The with-expression copies the inherited slot style and overrides only size and borders.
        // The resting border is the primary colour at half opacity, and hovering brings it to full
        // opacity.
        var itemSlotStyle = theme.ItemSlotStyle with
        {
            Size = SlotSize,
            BorderColor = new Vector4(cs.Primary.X, cs.Primary.Y, cs.Primary.Z, 0.5f),
            BorderHoverColor = cs.Primary,
        };

        // Panel card: low-surface fill, a 1-pixel outline, 8 pixels of inner padding, and a faint
        // dark shadow shifted 2 pixels down with a blur of 10.
        BoxStyle borderStyle = new BoxStyle()
        {
            Color = cs.SurfaceLow,
            BorderThickness = 1,
            BorderColor = cs.OutlineVariant,
            Padding = EdgeInsets.All(8),
            BoxShadows = [
            new BoxShadow(new Vector4(0.04f, 0.03f, 0.02f, 0.4f), new Vector2(0f, 2f), 10f)],
        };

        // The outer column aligns its children to the start, so the title sits at the left edge.
        // The inner column centres its children, so the result slot sits under the middle of the
        // grid, which is 3×56 + 2×4 = 176 pixels wide.
        return new Container(
            style: borderStyle,
            child: new Column(12,
                MainAxisAlignment.Start,
                CrossAxisAlignment.Start,
                MainAxisSize.Min,
                [
                    new Text(Lang.Get("Crafting"),
                        theme.TextTheme.Label with { Align = TextAlignment.Left }),
                    new Column(12,
                        MainAxisAlignment.Start,
                        CrossAxisAlignment.Center,
                        MainAxisSize.Min,
                        [
                            // Input grid
                            new SlotGrid(inputs, Controller,
                            Columns, SlotSize, SlotSpacing),

                            // Result
                            new FlatItemSlot(result, Controller, itemSlotStyle),
                        ])
                ]
                ));
    }

    /// <summary>Snapshot the 9 input slots from the crafting inventory (may be null).</summary>
    private static List<ItemSlot?> ReadInputs(IInventory? inv)
    {
        // Always yields exactly nine entries so the grid keeps its 3×3 shape. For example, an
        // inventory with Count 4 gives slots 0 to 3 followed by five nulls.
        var list = new List<ItemSlot?>(InventoryIds.CraftingInputSlots);
        for (int i = 0; i < InventoryIds.CraftingInputSlots; i++)
            list.Add(inv is not null && i < inv.Count ? inv[i] : null);
        return list;
    }
}
