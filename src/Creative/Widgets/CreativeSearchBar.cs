/*
 * Declares the search bar widget, which carries the focus node, starting text, change callback and
 * current result count; CreateState returns a fresh CreativeSearchBarState.
 */
using System;
using Gui.Rendering;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Input;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Vintagestory.API.Config;

namespace PlayerInvUI.Creative.Widgets;

internal class CreativeSearchBar : StatefulWidget
{
	public CreativeSearchBar(
		FocusNode focusNode,
		string initialText,
		Action<string> onChanged,
		int resultCount)
		: base(null)
	{
		FocusNode = focusNode;
		// The root passes its stored search text here, so a rebuild keeps the typed value.
		InitialText = initialText;
		OnChanged = onChanged;
		ResultCount = resultCount;
	}

	public FocusNode FocusNode { get; }
	public string InitialText { get; }
	public Action<string> OnChanged { get; }
	public int ResultCount { get; }

	public override State CreateState() => new CreativeSearchBarState();
}
