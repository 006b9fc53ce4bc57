/*
 * Applies the optional creativetabs.json asset to the tab snapshots. Tabs listed there take their
 * configured ListOrder and PaddingTop and are marked as vanilla. Unlisted tabs are marked as not
 * vanilla and sorted with order 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace PlayerInvUI.Inventory;

public class CreativeTabConfigEntry
{
	public string Code { get; set; } = string.Empty;
	/// <summary>
	/// Defaults to 1, the same order unlisted tabs get.
	/// </summary>
	public double ListOrder { get; set; } = 1;
	public double PaddingTop { get; set; }
}

public class CreativeTabsConfigData
{
	public CreativeTabConfigEntry[] TabConfigs { get; set; } = Array.Empty<CreativeTabConfigEntry>();
}

public static class CreativeTabsConfig
{
	private const string AssetPath = "config/creativetabs.json";

	public static List<CreativeTabSnapshot> ApplyOrdering(
		ICoreClientAPI capi,
		IReadOnlyList<CreativeTabSnapshot> tabs)
	{
		// A missing asset yields an empty config, so every tab gets order 1.
		var asset = capi.Assets.TryGet(AssetPath)?.ToObject<CreativeTabsConfigData>() ?? new CreativeTabsConfigData();
		// A code listed twice makes ToDictionary throw ArgumentException.
		Dictionary<string, CreativeTabConfigEntry> byCode = asset.TabConfigs
			.ToDictionary(c => c.Code, c => c);

		var ordered = new List<(CreativeTabSnapshot tab, double order)>();
		foreach (var tab in tabs)
		{
			if (byCode.TryGetValue(tab.Code, out var cfg))
			{
				var updated = tab with { PaddingTop = cfg.PaddingTop, IsVanilla = true };
				ordered.Add((updated, cfg.ListOrder));
			}
			else
			{
				ordered.Add((tab with { IsVanilla = false }, 1));
			}
		}

		// Ascending order: a tab with ListOrder 0 precedes unlisted tabs at 1, which precede a tab
		// at 2.
		ordered.Sort((a, b) => a.order.CompareTo(b.order));
		return ordered.ConvertAll(e => e.tab);
	}
}
