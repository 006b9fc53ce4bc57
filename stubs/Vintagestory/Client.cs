/*
 * Stand-in for the game's Vintagestory.API.Client: the client API the mod is handed and the parts
 * of it the mod reaches (input, events, network, logging, frame size, assets, loaded dialogs), and
 * the GuiDialog base class. ClientMain (Vintagestory.Client.NoObf) implements the API.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Vintagestory.API.Common;

namespace Vintagestory.API.Client;

public interface ICoreClientAPI
{
    IWorldAccessor World { get; }
    InputAPI Input { get; }
    ModLoader ModLoader { get; }
    EventAPI Event { get; }
    Logger Logger { get; }
    NetworkAPI Network { get; }
    RenderAPI Render { get; }
    AssetManager Assets { get; }
    GuiAPI Gui { get; }
}

public enum GlKeys { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }
public enum HotkeyType { GUIOrOtherControls, CreativeOrSpectatorTool }

public record KeyCombination(GlKeys KeyCode, bool Ctrl)
{
    /// <summary>Reads "E" or "Ctrl+F".</summary>
    public static KeyCombination Parse(string text)
    {
        var ctrl = text.StartsWith("Ctrl+", StringComparison.OrdinalIgnoreCase);
        return new KeyCombination(Enum.Parse<GlKeys>(ctrl ? text[5..] : text, true), ctrl);
    }
}

public class InputAPI
{
    private readonly Dictionary<string, (KeyCombination Keys, ActionConsumable<KeyCombination>? Handler)> _hotkeys = new();

    public void RegisterHotKey(string hotkeyCode, string name, GlKeys key, HotkeyType type,
        bool altPressed = false, bool ctrlPressed = false, bool shiftPressed = false) =>
        _hotkeys[hotkeyCode] = (new KeyCombination(key, ctrlPressed), null);

    public void SetHotKeyHandler(string hotkeyCode, ActionConsumable<KeyCombination> handler) =>
        _hotkeys[hotkeyCode] = (_hotkeys[hotkeyCode].Keys, handler);

    /// <summary>Offers the key press to each hotkey bound to it; true when a handler took it.</summary>
    public bool Press(KeyCombination keys) =>
        _hotkeys.Values.Where(h => h.Keys == keys).ToList().Any(h => h.Handler?.Invoke(keys) == true);
}

public class EventAPI
{
    private readonly ConcurrentQueue<Action> _mainThreadTasks = new();

    public void EnqueueMainThreadTask(Action action, string code) => _mainThreadTasks.Enqueue(action);

    public void RunMainThreadTasks()
    {
        while (_mainThreadTasks.TryDequeue(out var task)) task();
    }
}

public class Logger(Action<string> log)
{
    public void Warning(string message) => log("warning: " + message);
    public void Error(string message) => log("error: " + message);
}

public class NetworkAPI(Action<string> log)
{
    public void SendPacketClient(object packet) => log("sent " + packet);
}

public class RenderAPI
{
    public int FrameWidth => 1920;
    public int FrameHeight => 1080;
}

public class ModLoader
{
    public HashSet<string> EnabledMods { get; } = new();
    public bool IsModEnabled(string modId) => EnabledMods.Contains(modId);
}

public interface IAsset
{
    T ToObject<T>();
}

/// <summary>The game's assets, read from assets/game beside the program, by path below it.</summary>
public class AssetManager
{
    private record Asset(string Text) : IAsset
    {
        public T ToObject<T>() => JsonConvert.DeserializeObject<T>(Text)!;
    }

    public Dictionary<string, string> Files { get; } = new();

    public AssetManager()
    {
        var root = Path.Combine(AppContext.BaseDirectory, "assets", "game");
        if (!Directory.Exists(root)) return;
        foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            Files[Path.GetRelativePath(root, file).Replace('\\', '/')] = File.ReadAllText(file);
    }

    public IAsset? TryGet(string path) => Files.TryGetValue(path, out var text) ? new Asset(text) : null;
}

public class GuiAPI
{
    public List<GuiDialog> LoadedGuis { get; } = new();
}

/// <summary>A dialog registers with the client's loaded dialogs when it is created.</summary>
public abstract class GuiDialog
{
    protected ICoreClientAPI capi;
    private bool _opened;

    protected GuiDialog(ICoreClientAPI capi)
    {
        this.capi = capi;
        capi.Gui.LoadedGuis.Add(this);
    }

    public virtual double DrawOrder => 0.1;
    public virtual bool PrefersUngrabbedMouse => false;
    public virtual bool CaptureAllInputs() => false;

    public bool TryOpen() => TryOpen(true);

    // Not inlined, so a patch on this method is seen by every caller.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TryOpen(bool withFocus)
    {
        _opened = true;
        OnGuiOpened();
        return true;
    }

    public bool TryClose()
    {
        if (!_opened) return false;
        _opened = false;
        OnGuiClosed();
        return true;
    }

    public bool IsOpened() => _opened;
    public virtual void OnGuiOpened() { }
    public virtual void OnGuiClosed() { }
    public virtual void OnRenderGUI(float deltaTime) { }
    public virtual void Dispose() { }
}
