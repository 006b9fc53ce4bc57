/*
 * Root of the survival inventory dialog: the widget carries the client API, both inventories and a
 * close callback, and its state does the work. InitState creates one slot controller, registers
 * the inventories it is given and keeps the controller for the state's whole life. Build then
 * hands that controller to both panels and places them side by side inside a window frame. Build
 * also installs a Theme with its own slot style, which descendants read through Theme.Of. A
 * pointer-up handler at the top ends any drag, and Dispose releases the controller.
 */
using System;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Widgets;
using Gui.Widgets.Basic;
using Gui.Widgets.Events;
using Gui.Widgets.Framework;
using Gui.Widgets.Input;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Survival.Widgets;

/// <summary>
/// Survival inventory dialog root widget.
/// <para>
/// Layout: a single <see cref="Row"/> containing the backpack grid and the
/// crafting panel (3×3 input grid + result slot).
/// </para>
/// </summary>
internal class SurvivalInventoryRoot : StatefulWidget
{
    public SurvivalInventoryRoot(ICoreClientAPI capi, IInventory backpack,
        IInventory crafting, Action onClose) : base(null)
    {
        Capi = capi;
        Backpack = backpack;
        Crafting = crafting;
        OnClose = onClose;
    }

    public ICoreClientAPI Capi { get; }
    public IInventory Backpack { get; }
    public IInventory Crafting { get; }
    public Action OnClose { get; }

    public override State CreateState() => new SurvivalInventoryRootState();
}

internal class SurvivalInventoryRootState : State<SurvivalInventoryRoot>
{
    /// <summary>
    /// Assigned in InitState. Build, the pointer handler and Dispose all dereference it, so they
    /// rely on InitState having run first.
    /// </summary>
    private SlotController _controller = null!;

    public override void InitState()
    {
        base.InitState();
        // Created once per state rather than per Build, so rebuilds keep the same controller and
        // any drag it is tracking.
        _controller = new SlotController(Widget.Capi);
        // Watch backpack and crafting inventories so the grids rebuild on change
        if (Widget.Backpack is not null)
            _controller.WatchInventory(Widget.Backpack);
        // Each inventory is registered only when present. A missing inventory is skipped instead
        // of being passed to WatchInventory.
        if (Widget.Crafting is not null)
            _controller.WatchInventory(Widget.Crafting);
    }

    public override Widget Build(BuildContext context)
    {
        var theme = Theme.Of(context);
        var cs = theme.ColorScheme;

        // ── Themed item-slot style: surface fill, outline border,
        //    primary border and state colour on hover.
        ItemSlotStyle slotStyle = new ItemSlotStyle
        {
            Size = theme.ItemSlotStyle.Size,
            BackgroundColor = cs.SurfaceHigh,
            BorderColor = cs.OutlineVariant,
            BorderHoverColor = cs.Primary,
            HoverColor = cs.StateHover,
            Padding = EdgeInsets.All(3),
        };
        // Reuses the outer colour scheme and slot size and swaps in the themed slot style. Panels
        // below that call Theme.Of, such as the crafting panel's result slot, start from this
        // style.
        var themeData = new ThemeData(cs, null, null, slotStyle);

        // The gradient's end stop adds (0.05, 0.04, 0.02) to the red, green and blue channels and
        // keeps alpha unchanged. For example, a background of (0.10, 0.10, 0.10, 1) ends at (0.15,
        // 0.14, 0.12, 1).
        return new Theme(themeData,
            new Container(
            style: new BoxStyle
            {
                // Panel background — a faint vertical gradient that slightly
                // lightens the background colour towards the far end.
                Gradient = new LinearGradient(90f, [
                    new GradientStop(cs.Background, 0f),
                    new GradientStop(cs.Background + new Vector4(0.05f, 0.04f, 0.02f, 0f), 1f),
                ]),
            },
            child: new GestureDetector(
                child: new WindowFrame(Lang.Get("Inventory and Crafting"),
                    new Padding(EdgeInsets.All(8),
                        new Row(16,
                            MainAxisAlignment.Start,
                            CrossAxisAlignment.Start,
                            MainAxisSize.Max,
                            [
                                new BackpackPanel(Widget.Backpack, _controller),
                                new CraftingPanel(Widget.Crafting, _controller),
                            ])),
                    onClose: Widget.OnClose,
                    headerEased: false
                    ),
                // Global pointer fallback: releasing the pointer anywhere
                // ends the current drag.
                onPointerUp: EndDragAction))
        );
    }

    /// <summary>
    /// Ignores the event details and ends the drag regardless of which panel started it.
    /// </summary>
    private void EndDragAction(PointerEvent _) => _controller.EndDrag();

    public override void Dispose()
    {
        // The controller is disposed before the base state so its inventory watches are released
        // while the state is still intact.
        _controller.Dispose();
        base.Dispose();
    }
}
