/*
 * Harmony prefix on GuiDialog.TryOpen that blocks the stock inventory dialog while letting every
 * other dialog open normally.
 */
using System;
using HarmonyLib;
using Vintagestory.API.Client;
using Vintagestory.Client.NoObf;

namespace PlayerInvUI;

// Keeps the stock inventory dialog from opening; our own dialogs replace it.
[HarmonyPatch(typeof(GuiDialog), "TryOpen", new Type[] { typeof(bool) })]
internal static class GuiDialogInventoryTryOpenPatch
{
    [HarmonyPrefix]
    public static bool Prefix(GuiDialog __instance, ref bool __result)
    {
        if (__instance is not GuiDialogInventory)
            return true;

        // Setting a false result and skipping the original method tells callers that the open
        // failed.
        __result = false;
        return false;
    }
}
