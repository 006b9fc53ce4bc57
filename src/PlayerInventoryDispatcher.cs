/*
 * Picks the inventory window for the player's current game mode and keeps it in step with mode
 * changes. Each dialog is created on first use and cached, so every mode reuses one instance.
 * Toggle, the search shortcut and the mode-change handler all go through the same cached fields,
 * and Dispose closes and releases both.
 */
using Gui;
using PlayerInvUI.Creative;
using PlayerInvUI.Survival;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.Client.NoObf;

namespace PlayerInvUI;

public sealed class PlayerInventoryDispatcher(ICoreClientAPI capi)
{
    private SurvivalInventoryDialog? _survival;
    private CreativeInventoryDialog? _creative;
    private EnumGameMode? _lastKnownMode;

    /// <summary>
    /// Survival and Guest share the survival window; any other mode yields null, so no window opens
    /// there.
    /// </summary>
    private GuiBase? ResolveDialog() => capi.World.Player.WorldData.CurrentGameMode switch
    {
        EnumGameMode.Survival or EnumGameMode.Guest =>
            _survival ??= new SurvivalInventoryDialog(capi),
        EnumGameMode.Creative =>
            _creative ??= new CreativeInventoryDialog(capi),
        _ => null
    };

    public bool Toggle()
    {
        var dialog = ResolveDialog();
        // Returning false reports the hotkey as not handled in modes without a window.
        if (dialog is null) return false;

        if (dialog.IsOpened()) dialog.TryClose();
        else dialog.TryOpen();
        return true;
    }

    // Used by the dedicated search keybind so a second press focuses the search box even if the
    // dialog is already open: Toggle() would just close it on a second press.
    public bool OpenCreativeWithSearch()
    {
        if (capi.World.Player.WorldData.CurrentGameMode != EnumGameMode.Creative) return false;

        _creative ??= new CreativeInventoryDialog(capi);
        if (!_creative.IsOpened()) _creative.TryOpen();
        _creative.FocusSearch();
        return true;
    }

    public void CloseIfOpen()
    {
        if (_survival?.IsOpened() == true) _survival.TryClose();
        if (_creative?.IsOpened() == true) _creative.TryClose();
    }

    // On a mode change, close whichever dialog is open and reopen the one for the new mode.
    public void OnGameModeChanged()
    {
        var currentMode = capi.World.Player?.WorldData.CurrentGameMode;
        // The cached mode starts null, so the first call with a known mode always proceeds;
        // repeated notifications for the same mode do nothing.
        if (currentMode == _lastKnownMode) return;
        _lastKnownMode = currentMode;

        // Captured before CloseIfOpen, which would otherwise make both checks false.
        var wasOpen = _survival?.IsOpened() == true || _creative?.IsOpened() == true;
        CloseIfOpen();
        if (wasOpen) ResolveDialog()?.TryOpen();
    }

    public void Dispose()
    {
        _survival?.TryClose();
        _survival?.Dispose();
        _survival = null;

        _creative?.TryClose();
        _creative?.Dispose();
        _creative = null;
    }
}
