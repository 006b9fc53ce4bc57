/*
 * Survival inventory window: a fixed-size, draggable window whose content is built from the
 * player's own backpack and crafting grid inventories. Opening cancels any hand action and sends
 * open packets for both inventories. Closing empties the crafting grid and then sends close
 * packets, so the server's view matches what is on screen.
 */
using Gui;
using Gui.Shared;
using Gui.Widgets.Framework;
using OpenTK.Mathematics;
using PlayerInvUI.Inventory;
using PlayerInvUI.Survival.Widgets;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Survival;

public class SurvivalInventoryDialog : GuiBase
{
    private const float WindowWidth = 612;
    private const float WindowHeight = 520;

    private IInventory? _backpack;
    private IInventory? _crafting;

    public SurvivalInventoryDialog(ICoreClientAPI capi) : base(capi)
    {
    }

    public override double DrawOrder => 0.2;

    protected override WindowConfig CreateWindowConfig()
    {
        return new WindowConfig
        {
            Size = new Vector2(WindowWidth, WindowHeight),
            Position = ImmersiveWindowPosition.RightAnchoredOrCentered(capi, WindowWidth, WindowHeight),
            Draggable = true,
            Resizable = false,
        };
    }

    protected override Widget Build()
    {
        // Looked up on each Build and kept in fields, because OnGuiOpened and OnGuiClosed send
        // packets for these same instances.
        _backpack = capi.World.Player.InventoryManager.GetOwnInventory(GlobalConstants.backpackInvClassName);
        _crafting = capi.World.Player.InventoryManager.GetOwnInventory(GlobalConstants.craftingInvClassName);

        // The root gets a callback so that its own controls can close this window.
        return new SurvivalInventoryRoot(capi, _backpack, _crafting, () => TryClose());
    }

    public override void OnGuiOpened()
    {
        base.OnGuiOpened();

        // Cancel any in-progress item interaction prior to inventory display.
        capi.World.Player.Entity.TryStopHandAction(true, EnumItemUseCancelReason.OpenedGui);

        OwnInventoryNetworking.SendOpen(capi, _crafting);
        OwnInventoryNetworking.SendOpen(capi, _backpack);
    }

    public override void OnGuiClosed()
    {
        if (_crafting != null)
        {
            // Items left in the crafting grid are moved out or dropped before the grid's close
            // packet is sent.
            CraftingGridCleanup.TransferOrDrop(_crafting, capi);
            OwnInventoryNetworking.SendClose(capi, _crafting);
        }

        OwnInventoryNetworking.SendClose(capi, _backpack);

        base.OnGuiClosed();
    }
}
