/*
 * Stand-in for the GUI toolkit's widgets and styles, which no registry serves. Each widget keeps
 * its constructor's arguments as read-only properties and nothing more: the framework mounts the
 * widgets among them as its children, and GuiBase draws the ones a person reads. Styles only hold
 * their values; nothing is laid out or painted.
 */
using System;
using System.Collections.Generic;
using Gui.Core.Layout;
using Gui.Core.Scroll;
using Gui.Rendering;
using Gui.Rendering.Text;
using Gui.Widgets.Events;
using Gui.Widgets.Framework;
using Gui.Widgets.Gestures;
using Gui.Widgets.Inventory;
using Gui.Widgets.Painting;
using OpenTK.Mathematics;

namespace Gui.Core.Layout
{
    public enum MainAxisAlignment { Start, Center, End }
    public enum CrossAxisAlignment { Start, Center, End, Stretch }
    public enum MainAxisSize { Min, Max }
}

namespace Gui.Core.Scroll
{
    public class SliverGridDelegateWithMaxCrossAxisExtent(float maxCrossAxisExtent, float mainAxisSpacing = 0, float crossAxisSpacing = 0)
    {
        public float MaxCrossAxisExtent { get; } = maxCrossAxisExtent;
        public float MainAxisSpacing { get; } = mainAxisSpacing;
        public float CrossAxisSpacing { get; } = crossAxisSpacing;
    }
}

namespace Gui.Rendering.Text
{
    public enum TextAlignment { Left, Center, Right }

    public sealed record TextStyle
    {
        public float FontSize { get; init; } = 14;
        public Vector4 Color { get; init; }
        public TextAlignment Align { get; init; }
    }
}

namespace Gui.Rendering
{
    public record struct EdgeInsets(float Left, float Top, float Right, float Bottom)
    {
        public static EdgeInsets All(float value) => new(value, value, value, value);
        public static EdgeInsets Only(float left = 0, float top = 0, float right = 0, float bottom = 0) => new(left, top, right, bottom);
        public static EdgeInsets Symmetric(float horizontal = 0, float vertical = 0) => new(horizontal, vertical, horizontal, vertical);
    }

    public static class ColorExtensions
    {
        public static Vector4 WithAlpha(this Vector4 color, float alpha) => color with { W = alpha };
    }

    public sealed record ColorScheme
    {
        public Vector4 Background { get; init; }
        public Vector4 OnBackground { get; init; }
        public Vector4 Surface { get; init; }
        public Vector4 SurfaceLow { get; init; }
        public Vector4 SurfaceHigh { get; init; }
        public Vector4 OnSurface { get; init; }
        public Vector4 OnSurfaceVariant { get; init; }
        public Vector4 OutlineVariant { get; init; }
        public Vector4 Primary { get; init; }
        public Vector4 OnPrimary { get; init; }
        public Vector4 StateHover { get; init; }
    }

    public sealed record TextTheme
    {
        public TextStyle Label { get; init; } = new();
    }

    public sealed record ButtonVariantStyle
    {
        public Vector4 BackgroundColor { get; init; }
        public Vector4 HoverBackgroundColor { get; init; }
        public Vector4 PressBackgroundColor { get; init; }
    }

    public sealed record ButtonStyle
    {
        public EdgeInsets Padding { get; init; }
        public ButtonVariantStyle Ghost { get; init; } = new();
    }

    public class ThemeData(ColorScheme? colorScheme = null, TextTheme? textTheme = null, ButtonStyle? buttonStyle = null, ItemSlotStyle? itemSlotStyle = null)
    {
        public ColorScheme ColorScheme { get; } = colorScheme ?? new();
        public TextTheme TextTheme { get; } = textTheme ?? new();
        public ButtonStyle ButtonStyle { get; } = buttonStyle ?? new();
        public ItemSlotStyle ItemSlotStyle { get; } = itemSlotStyle ?? new();
    }

    public class Theme(ThemeData data, Widget child) : Widget
    {
        private static readonly ThemeData Default = new();

        public ThemeData Data { get; } = data;
        public Widget Child { get; } = child;

        /// <summary>The nearest enclosing Theme's data, else the default theme.</summary>
        public static ThemeData Of(BuildContext context)
        {
            for (var element = context.Parent; element != null; element = element.Parent)
                if (element.Widget is Theme theme) return theme.Data;
            return Default;
        }
    }
}

namespace Gui.Widgets
{
    public record GradientStop(Vector4 Color, float Offset);
    public record LinearGradient(float Angle, IReadOnlyList<GradientStop> Stops);
}

namespace Gui.Widgets.Painting
{
    public record BoxShadow(Vector4 Color, Vector2 Offset, float Blur);

    public sealed record BoxStyle
    {
        public Vector4 Color { get; init; }
        public float? Width { get; init; }
        public float? Height { get; init; }
        public float BorderThickness { get; init; }
        public Vector4 BorderColor { get; init; }
        public IReadOnlyList<BoxShadow> BoxShadows { get; init; } = [];
        public EdgeInsets Padding { get; init; }
        public Gui.Widgets.LinearGradient? Gradient { get; init; }
    }
}

namespace Gui.Widgets.Events
{
    public class PointerEvent
    {
    }

    public class GestureDetector(Widget child, Action<PointerEvent>? onPointerUp = null, Action<PointerEvent>? onPanEnd = null) : Widget
    {
        public Widget Child { get; } = child;
        public Action<PointerEvent>? OnPointerUp { get; } = onPointerUp;
        public Action<PointerEvent>? OnPanEnd { get; } = onPanEnd;
    }
}

namespace Gui.Widgets.Gestures
{
    public enum ButtonVariant { Filled, Ghost }
    public enum ButtonSize { Small, Medium, Large }

    public class Button(Widget child, ButtonVariant variant, Action<PointerEvent> onClicked, bool fullWidth = false,
        ButtonSize size = ButtonSize.Medium, ButtonStyle? style = null) : Widget
    {
        public Widget Child { get; } = child;
        public ButtonVariant Variant { get; } = variant;
        public Action<PointerEvent> OnClicked { get; } = onClicked;
        public bool FullWidth { get; } = fullWidth;
        public ButtonSize Size { get; } = size;
        public ButtonStyle? Style { get; } = style;
    }
}

namespace Gui.Widgets.Basic
{
    public class Text(string text, TextStyle? style) : Widget
    {
        public string Data { get; } = text;
        public TextStyle? Style { get; } = style;
    }

    public class Container(BoxStyle style, Widget child) : Widget
    {
        public BoxStyle Style { get; } = style;
        public Widget Child { get; } = child;
    }

    public class WindowFrame(string title, Widget content, Action? onClose = null, bool headerEased = true) : Widget
    {
        public string Title { get; } = title;
        public Widget Content { get; } = content;
        public Action? OnClose { get; } = onClose;
        public bool HeaderEased { get; } = headerEased;
    }
}

namespace Gui.Widgets.Layout
{
    public abstract class Flex(float spacing, MainAxisAlignment mainAxisAlignment, CrossAxisAlignment crossAxisAlignment,
        MainAxisSize mainAxisSize, IReadOnlyList<Widget?>? children) : Widget
    {
        public float Spacing { get; } = spacing;
        public MainAxisAlignment MainAxisAlignment { get; } = mainAxisAlignment;
        public CrossAxisAlignment CrossAxisAlignment { get; } = crossAxisAlignment;
        public MainAxisSize MainAxisSize { get; } = mainAxisSize;
        public IReadOnlyList<Widget?> Children { get; } = children ?? [];
    }

    public class Row(float spacing = 0, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.Start, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.Start,
        MainAxisSize mainAxisSize = MainAxisSize.Max, IReadOnlyList<Widget?>? children = null)
        : Flex(spacing, mainAxisAlignment, crossAxisAlignment, mainAxisSize, children);

    public class Column(float spacing = 0, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.Start, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.Start,
        MainAxisSize mainAxisSize = MainAxisSize.Max, IReadOnlyList<Widget?>? children = null)
        : Flex(spacing, mainAxisAlignment, crossAxisAlignment, mainAxisSize, children);

    public class Expanded(Widget child, int flex = 1) : Widget
    {
        public Widget Child { get; } = child;
        public int Flex { get; } = flex;
    }

    public class Padding(EdgeInsets padding, Widget child, Key? key = null) : Widget(key)
    {
        public EdgeInsets Insets { get; } = padding;
        public Widget Child { get; } = child;
    }

    public class SizedBox(float? width = null, float? height = null, Widget? child = null) : Widget
    {
        public float? Width { get; } = width;
        public float? Height { get; } = height;
        public Widget? Child { get; } = child;
    }
}

namespace Gui.Widgets.Scroll
{
    public enum ScrollbarPosition { Left, Right }

    public class ScrollController : IDisposable
    {
        public double Offset { get; private set; }
        public void JumpTo(double offset) => Offset = offset;
        public void Dispose() { }
    }

    public class SingleChildScrollView(Widget child, ScrollController? controller = null) : Widget
    {
        public Widget Child { get; } = child;
        public ScrollController? Controller { get; } = controller;
    }

    public class Scrollbar(ScrollController controller, Widget child, ScrollbarPosition position = ScrollbarPosition.Right,
        float thickness = 8, float trackPadding = 0) : Widget
    {
        public ScrollController Controller { get; } = controller;
        public Widget Child { get; } = child;
        public ScrollbarPosition Position { get; } = position;
        public float Thickness { get; } = thickness;
        public float TrackPadding { get; } = trackPadding;
        public bool AutoHide { get; init; } = true;
    }

    /// <summary>The framework mounts a grid's items by calling ItemBuilder for each index.</summary>
    public class GridView : Widget
    {
        private GridView(Func<BuildContext, int, Widget> itemBuilder, int itemCount, SliverGridDelegateWithMaxCrossAxisExtent gridDelegate, ScrollController? controller)
        {
            ItemBuilder = itemBuilder;
            ItemCount = itemCount;
            GridDelegate = gridDelegate;
            Controller = controller;
        }

        public Func<BuildContext, int, Widget> ItemBuilder { get; }
        public int ItemCount { get; }
        public SliverGridDelegateWithMaxCrossAxisExtent GridDelegate { get; }
        public ScrollController? Controller { get; }

        public static GridView Builder(Func<BuildContext, int, Widget> itemBuilder, int itemCount,
            SliverGridDelegateWithMaxCrossAxisExtent gridDelegate, ScrollController? controller = null) =>
            new(itemBuilder, itemCount, gridDelegate, controller);
    }
}
