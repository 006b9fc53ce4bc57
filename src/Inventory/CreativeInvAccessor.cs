/*
 * Reads the game's creative inventory through reflection: the constructor resolves the tab holder,
 * SetTab and CurrentTab members once and snapshots each tab's index, code and translated name.
 * Filter is the search entry point. It asks once for the tabs' search cache to be built on a
 * worker thread. It then copies the current tab's cached names and search strings into
 * dictionaries that are reused until the tab index changes or the cache finishes. Setting
 * CurrentTabIndex and the cache-ready callback both clear those dictionaries, so the next Filter
 * call reads them again. Results are slot indices into the creative inventory.
 */
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Inventory;

public sealed class CreativeInvAccessor
{
	private readonly IInventory _inv;
	private readonly ICoreClientAPI _capi;
	/// <summary>
	/// Target object for CreateSearchCache and the preferred host of CurrentTab.
	/// </summary>
	private readonly object _tabsHolder;
	private readonly object _tabsList;
	private readonly MethodInfo _setTabMethod;
	private readonly MethodInfo? _createSearchCacheMethod;
	private readonly PropertyInfo _currentTabProperty;
	/// <summary>
	/// Either the tab holder or the inventory itself, depending on where the constructor found
	/// CurrentTab; passed as the instance to _currentTabProperty.
	/// </summary>
	private readonly object? _currentTabHost;
	private readonly PropertyInfo _tabIndexProperty;
	private readonly PropertyInfo? _tabSearchCacheProperty;
	private readonly PropertyInfo? _tabSearchCacheNamesProperty;
	/// <summary>
	/// Set on the first request and never reset, so each accessor asks for the search cache at most
	/// once.
	/// </summary>
	private bool _searchCacheRequested;
	/// <summary>
	/// -1 marks the per-tab caches as empty, since real tab indices are not negative.
	/// </summary>
	private int _cachedTabIndex = -1;
	private List<int>? _cachedVisibleIndices;
	private Dictionary<int, string>? _cachedLoweredNames;
	private Dictionary<int, string>? _cachedSearchCacheExtended;

	public IInventory Inventory => _inv;

	public IReadOnlyList<CreativeTabSnapshot> Tabs { get; }

	public int CurrentTabIndex
	{
		get
		{
			var tab = _currentTabProperty.GetValue(_currentTabHost);
			// No current tab is reported as tab 0.
			if (tab == null)
				return 0;
			return (int)_tabIndexProperty.GetValue(tab)!;
		}
		set
		{
			// SetTab runs on the inventory; the per-tab caches are then dropped so the next Filter
			// reads the new tab's dictionaries.
			_setTabMethod.Invoke(_inv, new object[] { value });
			InvalidateTabCaches();
			EnsureSearchCacheBuilt();
		}
	}

	private void InvalidateTabCaches()
	{
		_cachedTabIndex = -1;
		_cachedVisibleIndices = null;
		_cachedLoweredNames = null;
		_cachedSearchCacheExtended = null;
	}

	public CreativeInvAccessor(IInventory creativeInv, ICoreClientAPI capi)
	{
		_inv = creativeInv;
		_capi = capi;

		var invType = creativeInv.GetType();

		// Each required member throws InvalidOperationException when missing, which the dialog
		// catches and turns into a null accessor.
		var tabsProp = AccessTools.Property(invType, "CreativeTabs")
			?? throw new InvalidOperationException("ITabbedInventory.CreativeTabs not found");
		var holder = tabsProp.GetValue(creativeInv)
			?? throw new InvalidOperationException("CreativeTabs returned null");
		_tabsHolder = holder;

		var holderType = holder.GetType();
		var tabsListProp = AccessTools.Property(holderType, "Tabs")
			?? throw new InvalidOperationException("Tabs property not found");
		var list = tabsListProp.GetValue(holder)
			?? throw new InvalidOperationException("Tabs returned null");
		_tabsList = list;

		_setTabMethod = AccessTools.Method(invType, "SetTab")
			?? throw new InvalidOperationException("SetTab method not found");

		_createSearchCacheMethod = AccessTools.Method(holderType, "CreateSearchCache");

		// CurrentTab is looked up on the tab holder first and on the inventory type second.
		var currentTabProp = AccessTools.Property(holderType, "CurrentTab");
		if (currentTabProp != null)
		{
			_currentTabProperty = currentTabProp;
			_currentTabHost = holder;
		}
		else
		{
			_currentTabProperty = AccessTools.Property(invType, "CurrentTab")
				?? throw new InvalidOperationException("CurrentTab not found");
			_currentTabHost = creativeInv;
		}

		var snapshots = new List<CreativeTabSnapshot>();
		PropertyInfo? indexProp = null, codeProp = null, cacheProp = null;
		PropertyInfo? namesProp = null;

		// Property lookups use ??= on the first tab's type and are reused for the rest, so all
		// tabs are read with the first tab's members.
		foreach (var tab in (IEnumerable)list)
		{
			var tabType = tab.GetType();
			indexProp ??= AccessTools.Property(tabType, "Index");
			codeProp ??= AccessTools.Property(tabType, "Code");
			cacheProp ??= AccessTools.Property(tabType, "SearchCache");
			namesProp ??= AccessTools.Property(tabType, "SearchCacheNames");

			var index = (int)indexProp!.GetValue(tab)!;
			var code = (string)codeProp!.GetValue(tab)!;
			var displayName = Lang.Get("tabname-" + code);
			// PaddingTop and IsVanilla start at 0 and false here; CreativeTabsConfig.ApplyOrdering
			// fills them in per tab.
			snapshots.Add(new CreativeTabSnapshot(index, code, displayName, 0, false));
		}

		// Index is required, while SearchCache and SearchCacheNames may be null, in which case
		// Filter falls back to ItemStack matching or all non-empty slots.
		_tabIndexProperty = indexProp ?? throw new InvalidOperationException("CreativeTab.Index not found");
		_tabSearchCacheProperty = cacheProp;
		_tabSearchCacheNamesProperty = namesProp;
		Tabs = snapshots;
	}

	// Ranks matches by where the needle hits the cached lowercased item name. Slots without a
	// cached name fall back to ItemStack.MatchesSearchText and are listed first.
	public List<int> Filter(string? text)
	{
		EnsureSearchCacheBuilt();
		EnsureTabCachesBuilt();

		var visible = _cachedVisibleIndices!;
		// Empty or whitespace text returns the cached visible list itself, not a copy.
		if (visible.Count == 0 || string.IsNullOrWhiteSpace(text))
			return visible;

		string needle = text!.Trim().ToLowerInvariant();
		if (_cachedLoweredNames == null)
			return MatchViaItemstack(visible, needle);

		var prefixHits = new List<int>();
		var weighted = new List<(int index, float weight)>(visible.Count);
		foreach (var idx in visible)
		{
			if (!_cachedLoweredNames.TryGetValue(idx, out var name))
			{
				// Indices come from cache keys, so they are checked against the inventory size
				// before indexing.
				var stack = idx < _inv.Count ? _inv[idx]?.Itemstack : null;
				if (stack != null && stack.MatchesSearchText(_capi.World, needle))
					prefixHits.Add(idx);
				continue;
			}

			var weight = ComputeWeight(idx, name, needle);
			if (weight.HasValue)
				weighted.Add((idx, weight.Value));
		}

		// Lower weight sorts first, so exact name matches lead and extended-cache-only hits trail.
		weighted.Sort((a, b) => a.weight.CompareTo(b.weight));

		var ranked = new List<int>(prefixHits.Count + weighted.Count);
		ranked.AddRange(prefixHits);
		foreach (var (index, _) in weighted)
			ranked.Add(index);
		return ranked;
	}

	private List<int> MatchViaItemstack(List<int> visibleIndices, string needle)
	{
		var result = new List<int>(visibleIndices.Count);
		foreach (var idx in visibleIndices)
		{
			var stack = idx < _inv.Count ? _inv[idx]?.Itemstack : null;
			if (stack != null && stack.MatchesSearchText(_capi.World, needle))
				result.Add(idx);
		}
		return result;
	}

	/// <summary>
	/// Only the first occurrence of the needle is scored. For needle "log": "log" gives 0, "log
	/// pile" 0.125, "oak log" 0.25, "oak log pile" 0.5, "logger" 0.75, "firelog" 1.
	/// </summary>
	private float? ComputeWeight(int slotIndex, string name, string needle)
	{
		int hitPos = name.IndexOf(needle, StringComparison.Ordinal);

		// Anything outside the name lands in the tail.
		if (hitPos == 0 && name.Length == needle.Length) return 0;
		else if (hitPos == 0 && name.Length > needle.Length && name[needle.Length] == ' ') return 0.125f;
		else if (hitPos > 0 && name[hitPos - 1] == ' ' && hitPos + needle.Length == name.Length) return 0.25f;
		else if (hitPos > 0 && name[hitPos - 1] == ' ') return 0.5f;
		else if (hitPos == 0) return 0.75f;
		else if (hitPos > 0) return 1;

		// Reached only when the name lacks the needle; the extended search string scores 2 for a
		// prefix hit, 3 for any other hit, and null excludes the slot.
		if (_cachedSearchCacheExtended != null
			&& _cachedSearchCacheExtended.TryGetValue(slotIndex, out var extended))
		{
			if (extended.StartsWith(needle, StringComparison.Ordinal)) return 2;
			if (extended.Contains(needle, StringComparison.Ordinal)) return 3;
		}
		return null;
	}

	private void EnsureTabCachesBuilt()
	{
		int tabIndex = CurrentTabIndex;
		// Caches are reused while the tab index is unchanged and were not invalidated.
		if (_cachedTabIndex == tabIndex && _cachedVisibleIndices != null)
			return;

		var currentTab = _currentTabProperty.GetValue(_currentTabHost);
		_cachedVisibleIndices = ReadVisibleIndices(currentTab);
		_cachedLoweredNames = ReadLoweredNames(currentTab);
		_cachedSearchCacheExtended = ReadSearchCacheExtended(currentTab);
		_cachedTabIndex = tabIndex;
	}

	private Dictionary<int, string>? ReadLoweredNames(object? currentTab)
	{
		if (currentTab == null || _tabSearchCacheNamesProperty == null)
			return null;
		// The non-generic IDictionary is used so the values can be read without knowing their
		// generic types; non-int keys are skipped and null values become empty strings.
		if (_tabSearchCacheNamesProperty.GetValue(currentTab) is not IDictionary dict)
			return null;

		var result = new Dictionary<int, string>(dict.Count);
		foreach (var key in dict.Keys)
		{
			if (key is not int slotIndex) continue;
			var raw = dict[key]?.ToString() ?? string.Empty;
			result[slotIndex] = raw.ToLowerInvariant();
		}
		return result;
	}

	private Dictionary<int, string>? ReadSearchCacheExtended(object? currentTab)
	{
		if (currentTab == null || _tabSearchCacheProperty == null)
			return null;
		if (_tabSearchCacheProperty.GetValue(currentTab) is not IDictionary dict)
			return null;

		var result = new Dictionary<int, string>(dict.Count);
		foreach (var key in dict.Keys)
		{
			if (key is not int slotIndex) continue;
			var raw = dict[key]?.ToString() ?? string.Empty;
			result[slotIndex] = raw.ToLowerInvariant();
		}
		return result;
	}

	// Fires after CreateSearchCache finishes so callers can re-filter with the ranked cache.
	public Action? OnSearchCacheReady { get; set; }

	// CreativeTab.SearchCache is populated by CreateSearchCache; request it once on a worker thread.
	private void EnsureSearchCacheBuilt()
	{
		// Runs only once per accessor, even if the request fails or no method was found.
		if (_searchCacheRequested || _createSearchCacheMethod == null)
			return;
		_searchCacheRequested = true;
		try
		{
			// The worker builds the cache, then the main thread drops the stale per-tab caches and
			// fires OnSearchCacheReady so the UI refilters there.
			TyronThreadPool.QueueTask(() =>
			{
				_createSearchCacheMethod.Invoke(_tabsHolder, new object[] { _capi.World });
				_capi.Event.EnqueueMainThreadTask(() =>
				{
					InvalidateTabCaches();
					OnSearchCacheReady?.Invoke();
				}, "gui.creativeinv.searchcacheready");
			}, "gui.creativeinv.searchcacheready");
		}
		catch (Exception ex)
		{
			_capi.Logger.Warning("[gui.playerinventory] CreateSearchCache failed: " + ex.Message);
		}
	}

	private List<int> ReadVisibleIndices(object? currentTab)
	{
		// SearchCache is IDictionary<int, string>; keys are the visible inventory indices.
		if (currentTab != null &&
			_tabSearchCacheProperty?.GetValue(currentTab) is IDictionary dict)
		{
			var keys = new List<int>(dict.Count);
			foreach (var key in dict.Keys)
			{
				if (key is int index)
					keys.Add(index);
			}
			// Keys are sorted so unfiltered results follow inventory slot order.
			keys.Sort();
			return keys;
		}

		// Without a search cache every slot holding an item counts as visible.
		var fallback = new List<int>(_inv.Count);
		for (int i = 0; i < _inv.Count; i++)
		{
			if (_inv[i]?.Itemstack != null)
				fallback.Add(i);
		}
		return fallback;
	}
}
