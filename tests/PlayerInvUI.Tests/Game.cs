using System;
using System.Collections.Generic;
using PlayerInvUI;
using Vintagestory.API.Common;
using Vintagestory.Client.NoObf;
using Xunit;

// Every test that starts the mod shares Harmony's global patch state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlayerInvUI.Tests;

/// <summary>The stand-in client with the mod started as the game starts it; unloads it at the end.</summary>
public sealed class Game : IDisposable
{
    public ClientMain Client { get; } = new();

    public Game(EnumGameMode mode = EnumGameMode.Survival, bool start = true)
    {
        Client.Player.WorldData.CurrentGameMode = mode;
        if (start) Client.LoadMod(new PlayerInventoryModSystem());
    }

    public string Show() => string.Join("\n", Client.Show());

    /// <summary>Presses the key and runs a frame, as the example does after each line.</summary>
    public bool Press(string keys)
    {
        var handled = Client.PressKey(keys);
        Client.RunFrame();
        return handled;
    }

    public List<string> LogSince(int start) => Client.Log.GetRange(start, Client.Log.Count - start);

    public void Dispose() => Client.UnloadMod();
}
