/*
 * Client-side entry point that wires the replacement inventory into the game. At startup it probes
 * for the compatibility mod, applies the Harmony patches, registers the Ctrl+F search hotkey and
 * removes the stock dialog. It then routes both hotkeys and game-mode change notifications to one
 * dispatcher, and Dispose undoes each hookup.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using PlayerInvUI.Survival;
using Gui.Shared;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.Client.NoObf;

namespace PlayerInvUI;

public class PlayerInventoryModSystem : ModSystem
{
    private const string CreativeSearchHotkey = "creativesearch";
    private const string HarmonyId = "containersui.playerinventory";

    private Harmony? _harmony;
    private ICoreClientAPI? _capi;
    private PlayerInventoryDispatcher? _dispatcher;
    private List<System.Action>? _modeChangeHandlers;
    private System.Action? _modeChangeHandler;

    public override void StartClientSide(ICoreClientAPI api)
    {
        _capi = api;

        // Runs before any dialog exists, so the backpack panel sees the final availability flag
        // when it first groups slots.
        OverhaulLibCompat.Init(api);

        _harmony = new Harmony(HarmonyId);
        // Applies every patch class in the assembly, including the prefix that blocks the stock
        // dialog's TryOpen.
        _harmony.PatchAll();

        // Dedicated keystroke for opening creative inventory with focus on search input.
        api.Input.RegisterHotKey(CreativeSearchHotkey, Lang.Get("Search Creative inventory"),
            GlKeys.F, HotkeyType.CreativeOrSpectatorTool, ctrlPressed: true);

        // Tear down the stock dialog once at startup so its input handlers/listeners don't linger
        // and fight ours.
        VanillaDialogCleanup.RemoveDialog(api, d => d is GuiDialogInventory);

        _dispatcher = new PlayerInventoryDispatcher(api);
        SubscribeGameModeChange();

        // Replacing the handler for the stock inventory key sends presses to the dispatcher
        // instead of the stock dialog.
        api.Input.SetHotKeyHandler("inventorydialog", _ => _dispatcher.Toggle());
        api.Input.SetHotKeyHandler(CreativeSearchHotkey, _ => _dispatcher.OpenCreativeWithSearch());
    }

    private void SubscribeGameModeChange()
    {
        // Reaches the client's private mode-change list by reflection; if any step fails, no
        // handler is added and an open window no longer switches when the mode changes.
        if (_capi?.World is not ClientMain cm || _dispatcher == null)
            return;

        var eventManagerField = AccessTools.Field(typeof(ClientMain), "eventManager");
        var eventManager = eventManagerField?.GetValue(cm);
        if (eventManager == null)
            return;

        var listField = AccessTools.Field(eventManager.GetType(), "OnPlayerModeChange");
        if (listField?.GetValue(eventManager) is not List<System.Action> list)
            return;

        // Both the list and the exact delegate are kept so Dispose can remove the same instance.
        _modeChangeHandlers = list;
        _modeChangeHandler = _dispatcher.OnGameModeChanged;
        list.Add(_modeChangeHandler);
    }

    public override void Dispose()
    {
        if (_modeChangeHandlers != null && _modeChangeHandler != null)
            _modeChangeHandlers.Remove(_modeChangeHandler);
        _modeChangeHandlers = null;
        _modeChangeHandler = null;

        _dispatcher?.Dispose();
        _dispatcher = null;

        // Passing the id removes only the patches applied under this Harmony id.
        _harmony?.UnpatchAll(HarmonyId);
        _harmony = null;

        base.Dispose();
    }
}
