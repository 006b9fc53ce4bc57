/*
 * Stand-in for the GUI toolkit's shared helpers (Gui.Shared), which no registry serves: the own
 * inventory open/close packets, removing the game's own dialogs, and the window placement rule.
 */
using System;
using System.Linq;
using OpenTK.Mathematics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace Gui.Shared;

public static class OwnInventoryNetworking
{
    public static void SendOpen(ICoreClientAPI capi, IInventory? inventory)
    {
        if (inventory != null) capi.Network.SendPacketClient(inventory.Open(capi.World.Player));
    }

    public static void SendClose(ICoreClientAPI capi, IInventory? inventory)
    {
        if (inventory != null) capi.Network.SendPacketClient(inventory.Close(capi.World.Player));
    }
}

public static class VanillaDialogCleanup
{
    /// <summary>Closes, disposes and unregisters each of the client's loaded dialogs that matches.</summary>
    public static void RemoveDialog(ICoreClientAPI capi, Func<GuiDialog, bool> match)
    {
        foreach (var dialog in capi.Gui.LoadedGuis.Where(match).ToList())
        {
            dialog.TryClose();
            dialog.Dispose();
            capi.Gui.LoadedGuis.Remove(dialog);
        }
    }
}

public static class ImmersiveWindowPosition
{
    private const float Margin = 20;

    /// <summary>Against the right edge, vertically centred, when the window leaves at least half the
    /// frame's width free; else centred. Null when the window does not fit in the frame.</summary>
    public static Vector2? RightAnchoredOrCentered(ICoreClientAPI capi, float width, float height)
    {
        float frameWidth = capi.Render.FrameWidth, frameHeight = capi.Render.FrameHeight;
        if (width > frameWidth || height > frameHeight) return null;
        var y = (frameHeight - height) / 2;
        return frameWidth - width >= frameWidth / 2 ? new Vector2(frameWidth - width - Margin, y) : new Vector2((frameWidth - width) / 2, y);
    }
}
