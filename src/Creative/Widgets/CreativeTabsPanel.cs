/*
 * Builds the creative window's left column, a scrolling list of tab buttons at a fixed width.
 * Snapshot tabs are split into vanilla and mod groups. Each group gets a header and keeps the
 * list's order, and a tab's PaddingTop becomes a spacer above it. Clicking reports the tab's own
 * Index through OnTabSelected. The tab whose Index equals CurrentTabIndex is drawn filled.
 * Selection lives with the parent, which must rebuild the panel with the new index before the
 * highlight moves.
 */
using Gui.Core.Layout;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Basic;
using Gui.Widgets.Framework;
using Gui.Widgets.Gestures;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using Gui.Widgets.Scroll;
using OpenTK.Mathematics;
using PlayerInvUI.Inventory;
using System.Collections.Generic;

namespace PlayerInvUI.Creative.Widgets;

/// <summary>
/// Creative tabs panel on the LEFT side of the creative window, at a fixed width.
///
/// Tabs are grouped: vanilla tabs first (Blocks / Items / Tools / …), then mod tabs
/// appended in their registration order. A small uncased header label separates the two
/// groups so the user can see which set they're browsing.
/// </summary>
internal class CreativeTabsPanel : StatefulWidget
{
    /// <summary>
    /// The width covers the whole panel, including the 4-pixel inner padding on each side, so
    /// buttons get at most 152 pixels.
    /// </summary>
    internal const float Width = 160f;
    /// <summary>
    /// The gap applies between every column child, spacers and headers included. A PaddingTop
    /// spacer therefore adds its own height plus one extra 6-pixel gap.
    /// </summary>
    internal const float Spacing = 6f;

    public CreativeTabsPanel(
        IReadOnlyList<CreativeTabSnapshot> tabs,
        int currentTabIndex,
        System.Action<int> onTabSelected)
        : base(null)
    {
        Tabs = tabs;
        CurrentTabIndex = currentTabIndex;
        OnTabSelected = onTabSelected;
    }

    public IReadOnlyList<CreativeTabSnapshot> Tabs { get; }
    /// <summary>
    /// This is matched against each snapshot's Index, not its position in Tabs, so it stays correct
    /// after grouping changes the display order.
    /// </summary>
    public int CurrentTabIndex { get; }
    public System.Action<int> OnTabSelected { get; }

    public override State CreateState() => new CreativeTabsPanelState();
}

internal class CreativeTabsPanelState : State<CreativeTabsPanel>
{
    private ScrollController? _scroll;

    public override void InitState()
    {
        base.InitState();
        _scroll = new ScrollController();
    }

    public override Widget Build(BuildContext context)
    {
        var theme = Theme.Of(context);

        var children = new List<Widget>();

        // Partition tabs into vanilla and mod groups, preserving the snapshot's order
        // within each group.
        var vanilla = new List<CreativeTabSnapshot>();
        var mods = new List<CreativeTabSnapshot>();
        // A list with only mod tabs gets no Vanilla header, and the reverse also holds. An empty
        // list produces an empty column.
        foreach (var tab in Widget.Tabs)
        {
            if (tab.IsVanilla) vanilla.Add(tab);
            else               mods.Add(tab);
        }

        if (vanilla.Count > 0)
        {
            children.Add(BuildSectionHeader("Vanilla", theme));
            foreach (var tab in vanilla)
            {
                // Zero or negative PaddingTop adds no spacer. Positive values are converted to
                // float for SizedBox.
                if (tab.PaddingTop > 0)
                    children.Add(new SizedBox(height: (float)tab.PaddingTop));
                children.Add(BuildTab(tab, theme));
            }
        }

        if (mods.Count > 0)
        {
            // The extra 8 pixels appear only when vanilla content comes first, so a mods-only list
            // starts with its header at the top. Column spacing on both sides brings the total
            // between the last vanilla tab and the Mods header to 6 + 8 + 6 = 20 pixels.
            if (children.Count > 0) children.Add(new SizedBox(height: 8f));
            children.Add(BuildSectionHeader("Mods", theme));
            foreach (var tab in mods)
            {
                if (tab.PaddingTop > 0)
                    children.Add(new SizedBox(height: (float)tab.PaddingTop));
                children.Add(BuildTab(tab, theme));
            }
        }

        // MainAxisSize.Min sizes the column to its content, which the scroll view scrolls when it
        // is taller than the panel. Stretch makes each button span the padded width.
        return new SizedBox(
            width: CreativeTabsPanel.Width,
            child: new Scrollbar(
                _scroll!,
                new SingleChildScrollView(
                    new Padding(
                        EdgeInsets.Symmetric(horizontal: 4f, vertical: 4f),
                        new Column(
                            spacing: CreativeTabsPanel.Spacing,
                            mainAxisAlignment: MainAxisAlignment.Start,
                            crossAxisAlignment: CrossAxisAlignment.Stretch,
                            mainAxisSize: MainAxisSize.Min,
                            children: children)),
                    controller: _scroll),
                ScrollbarPosition.Right,
                6f));
    }

    /// <summary>
    /// The header text is the literal label passed in, drawn in OnSurface at half alpha.
    /// </summary>
    private Widget BuildSectionHeader(string label, ThemeData theme)
    {
        // Uncased small caps-style header — sits flush against the tab list below without
        // a border so it doesn't read as a tappable control.
        return new Padding(
            EdgeInsets.Only(top: 4, bottom: 2),
            new Text(
                label,
                new TextStyle
                {
                    FontSize = 11f,
                    Color = theme.ColorScheme.OnSurface.WithAlpha(0.5f),
                }));
    }

    private Widget BuildTab(CreativeTabSnapshot tab, ThemeData theme)
    {
        // Only a tab whose Index equals CurrentTabIndex is highlighted. An index that matches no
        // tab leaves every button ghost.
        var isCurrent = tab.Index == Widget.CurrentTabIndex;
        // OnPrimary goes with the Filled variant used for the selected button. Other tabs use
        // OnSurface over the surface-tinted ghost background.
        var labelColor = isCurrent ? theme.ColorScheme.OnPrimary : theme.ColorScheme.OnSurface;

        // Ghost style tinted with the surface colour so unselected tabs read as a flat list
        // (no per-tab border), slightly lightened on hover and press.
        var ghostStyle = theme.ButtonStyle.Ghost with
        {
            BackgroundColor = theme.ColorScheme.Surface,
            HoverBackgroundColor = theme.ColorScheme.Surface + new Vector4(0.06f, 0.06f, 0.06f, 0f),
            PressBackgroundColor = theme.ColorScheme.Surface + new Vector4(0.1f, 0.1f, 0.1f, 0f),
        };

        // The lambda captures this tab, so each button reports its own Index. The ghost colours
        // apply only to unselected buttons. Hover and press add 0.06 and 0.1 to each colour
        // channel and leave alpha unchanged, so a 0.2 grey surface becomes 0.26 on hover and 0.3
        // on press.
        return new Button(
            child: new Text(tab.Name, new TextStyle
            {
                FontSize = 13f,
                Color = labelColor,
            }),
            variant: isCurrent ? ButtonVariant.Filled : ButtonVariant.Ghost,
            onClicked: _ => Widget.OnTabSelected(tab.Index),
            fullWidth: true,
            size: ButtonSize.Medium,
            style: theme.ButtonStyle with
            {
                Padding = EdgeInsets.Symmetric(horizontal: 9f, vertical: 8f),
                Ghost = ghostStyle,
            });
    }

    /// <summary>
    /// Releases the scroll controller shared by the scroll view and its scrollbar.
    /// </summary>
    public override void Dispose()
    {
        _scroll?.Dispose();
        base.Dispose();
    }
}
