/*
 * Builds the creative window's content. The widget carries the game objects and close callback.
 * Its state owns the slot controller, search focus node, debouncer and current filtered slot list.
 * Typing stores the text at once, but refiltering waits for the debouncer, whose event is sent
 * back through EnqueueMainThreadTask. Tab clicks and the accessor's cache-ready callback refilter
 * immediately. Each build reapplies tab ordering and hands the filtered indices to the slot grid
 * and their count to the search bar.
 */
using PlayerInvUI.Survival.Widgets;
using PlayerInvUI.Inventory;
using System;
using System.Collections.Generic;
using Dorssel.Utilities;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Events;
using Gui.Widgets.Framework;
using Gui.Widgets.Input;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Vintagestory.API.Client;
using Vintagestory.API.Config;
using Vintagestory.API.Common;

namespace PlayerInvUI.Creative.Widgets;

internal class CreativeInventoryRoot : StatefulWidget
{
	/// <summary>
	/// Holds the last created state so FocusSearch can reach it; null until CreateState runs.
	/// </summary>
	private CreativeInventoryRootState? _state;

	public CreativeInventoryRoot(
		ICoreClientAPI capi,
		IInventory creative,
		IInventory crafting,
		CreativeInvAccessor? accessor,
		Action onClose)
		: base(null)
	{
		Capi = capi;
		Creative = creative;
		Crafting = crafting;
		Accessor = accessor;
		OnClose = onClose;
	}

	public ICoreClientAPI Capi { get; }
	public IInventory Creative { get; }
	public IInventory Crafting { get; }
	public CreativeInvAccessor? Accessor { get; }
	public Action OnClose { get; }

	public void FocusSearch(FocusManager focusManager) => _state?.RequestSearchFocus(focusManager);

	public override State CreateState()
	{
		_state = new CreativeInventoryRootState();
		return _state;
	}
}

internal class CreativeInventoryRootState : State<CreativeInventoryRoot>
{
	private SlotController? _controller;
	private FocusNode? _searchFocus;
	private IDebouncer? _debouncer;
	private string _searchText = string.Empty;
	private IReadOnlyList<int> _filteredIndices = new List<int>();

	public override void InitState()
	{
		base.InitState();
		_controller = new SlotController(Widget.Capi);
		_searchFocus = new FocusNode();

		if (Widget.Creative != null)
			_controller.WatchInventory(Widget.Creative);
		if (Widget.Crafting != null)
			_controller.WatchInventory(Widget.Crafting);
		// Filtering runs one second after the last keystroke; the very long window is meant to
		// stop steady typing from forcing an earlier run.
		_debouncer = new Debouncer()
		{
			DebounceTimeout = TimeSpan.FromSeconds(1),
			DebounceWindow = TimeSpan.FromSeconds(Int32.MaxValue),
		};

		if (Widget.Accessor != null)
			Widget.Accessor.OnSearchCacheReady = OnSearchCacheReady;

		_debouncer.Debounced += (object? sender, DebouncedEventArgs args) =>
			Widget.Capi.Event.EnqueueMainThreadTask(RecomputeFilter, "gui.creative.search");

		// The initial empty search shows the whole current tab.
		RecomputeFilter();
	}

	private void OnSearchCacheReady()
	{
		RecomputeFilter();
		SetState(() => { });
	}

	public void RequestSearchFocus(FocusManager focusManager) => focusManager.RequestFocus(_searchFocus!);

	private void RecomputeFilter()
	{
		_filteredIndices = Widget.Accessor?.Filter(_searchText) ?? new List<int>();
		SetState(() => { });
	}

	private void OnSearchChanged(string text)
	{
		// Text is stored immediately so rebuilds keep what was typed, while Trigger restarts the
		// one-second wait.
		SetState(() => { _searchText = text; });
		_debouncer?.Trigger();
	}

	private void OnTabSelected(int tabIndex)
	{
		if (Widget.Accessor == null) return;

		try
		{
			// The setter calls SetTab and clears the accessor's caches; a failure is logged and
			// the filter still recomputes.
			Widget.Accessor.CurrentTabIndex = tabIndex;
		}
		catch (Exception ex)
		{
			Widget.Capi.Logger.Warning("[gui.playerinventory] SetTab failed: " + ex.Message);
		}
		RecomputeFilter();
		SetState(() => { });
	}

	public override Widget Build(BuildContext context)
	{
		var theme = Theme.Of(context);
		// A null accessor means the creative inventory could not be read, so only a message is
		// shown.
		var content = Widget.Accessor == null ? BuildUnavailable() : BuildContent();
		return new Container(
			style: new BoxStyle
			{
				Color = theme.ColorScheme.Background,
				Width = 1109,
			},
			child: new GestureDetector(
				child: new WindowFrame(
					title: Lang.Get("Creative Inventory"),
					content: new SizedBox(
						CreativeInventoryDialog.WindowWidth,
						CreativeInventoryDialog.WindowHeight,
						new Padding(EdgeInsets.All(6f), content)),
					onClose: Widget.OnClose),
				onPanEnd: _ => _controller!.EndDrag()));
	}

	private Widget BuildContent()
	{
		var accessor = Widget.Accessor!;
		// Ordering is read from the asset on every build.
		var tabs = CreativeTabsConfig.ApplyOrdering(Widget.Capi, accessor.Tabs);
		return new Row(
			spacing: 12f,
			children: new List<Widget?>
			{
				new CreativeTabsPanel(tabs, accessor.CurrentTabIndex, OnTabSelected),
				new Expanded(child: new Column(
					spacing: 10f,
					mainAxisSize: MainAxisSize.Max,
					children: new List<Widget?>
					{
						new CreativeSearchBar(_searchFocus!, _searchText, OnSearchChanged, _filteredIndices.Count),
						new Expanded(child: new CreativeSlotGrid(accessor.Inventory, _controller!, _filteredIndices)),
					})),
				new Padding(
					padding: EdgeInsets.Only(0f, 12f, 6f, 0f),
					child: new CraftingPanel(Widget.Crafting!, _controller!)),
			});
	}

	private Widget BuildUnavailable()
	{
		return new Padding(
			padding: EdgeInsets.All(24f),
			child: new Text(
				text: Lang.Get("Server did not provide a creative inventory"),
				style: null));
	}

	public override void Dispose()
	{
		(_debouncer as IDisposable)?.Dispose();
		if (Widget.Accessor != null)
			Widget.Accessor.OnSearchCacheReady = null;
		_controller!.Dispose();
		_searchFocus!.Dispose();
		base.Dispose();
	}
}
