/*
 * Declares the search bar widget, which carries the focus node, starting text, change callback and
 * current result count; CreateState returns a fresh CreativeSearchBarState.
 *
 * The state puts a text field and a result-count label side by side in a 36-pixel row for the
 * creative window. It owns a TextEditingController seeded from InitialText. On each parent
 * rebuild, UpdateWidget copies the new InitialText into the controller only when it differs, so
 * the parent's value wins. Typing is reported through OnChanged, and ResultCount is redrawn on
 * every build.
 */
using System;
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Input;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Vintagestory.API.Config;

namespace PlayerInvUI.Creative.Widgets;

/// <summary>
/// Compact search input + result count for the creative window. Replaces vanilla's
/// chat-command-based “type in chat” search workflow with an in-window field.
/// </summary>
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

/// <summary>
/// Holds one controller instance for the state's whole life, so every rebuild of the widget reuses
/// it instead of creating a new field model.
/// </summary>
internal class CreativeSearchBarState : State<CreativeSearchBar>
{
    private TextEditingController? _text;

    /// <summary>
    /// InitState has to run before Build and UpdateWidget, because both dereference _text with the
    /// null-forgiving operator.
    /// </summary>
    public override void InitState()
    {
        base.InitState();
        _text = new TextEditingController(Widget.InitialText);
    }

    public override void UpdateWidget(CreativeSearchBar oldWidget)
    {
        base.UpdateWidget(oldWidget);
        // The comparison avoids a write when the parent echoes back text it just got through
        // OnChanged. A differing value, such as a cleared search, replaces what the user typed.
        if (_text!.Text != Widget.InitialText) _text.Text = Widget.InitialText;
    }

    public override Widget Build(BuildContext context)
    {
        var theme = Theme.Of(context);

        // Expanded gives the field all the width left after the count label and the 12-pixel gap.
        // Lang.Get fills ResultCount into the "creative-searchresults" entry.
        return new Container(
            new BoxStyle { Height = 36f },
            child: new Row(
                spacing: 12f,
                mainAxisSize: MainAxisSize.Max,
                crossAxisAlignment: CrossAxisAlignment.Center,
                children: new Widget[]
                {
                    new Expanded(child: new TextField(
                        controller: _text!,
                        focusNode: Widget.FocusNode,
                        onChanged: Widget.OnChanged)),
                    new Text(
                        Lang.Get("creative-searchresults", Widget.ResultCount),
                        new TextStyle
                        {
                            FontSize = 12f,
                            Color = theme.ColorScheme.OnBackground,
                        }),
                }));
    }

    /// <summary>
    /// Releases the controller created in InitState before the base state is torn down.
    /// </summary>
    public override void Dispose()
    {
        _text!.Dispose();
        base.Dispose();
    }
}
