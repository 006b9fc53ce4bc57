/*
 * Stand-in for the GUI toolkit's widget framework (Gui.Widgets.Framework), which no registry
 * serves: widgets, states and the element tree that mounts, rebuilds and disposes them. There is
 * no layout and no painting; GuiBase draws the mounted tree as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui.Widgets.Scroll;

namespace Gui.Widgets.Framework;

public class Key
{
}

public abstract class Widget
{
    protected Widget(Key? key = null)
    {
    }
}

public abstract class StatefulWidget(Key? key = null) : Widget(key)
{
    public abstract State CreateState();
}

public abstract class StatelessWidget(Key? key = null) : Widget(key)
{
    public abstract Widget Build(BuildContext context);
}

public abstract class State
{
    internal StatefulWidget widget = null!;
    internal bool dirty;

    public virtual void InitState() { }
    public abstract Widget Build(BuildContext context);
    internal abstract void UpdateFrom(StatefulWidget oldWidget);
    public virtual void Dispose() { }

    /// <summary>Runs fn and marks the state to be rebuilt on the next frame.</summary>
    public void SetState(Action fn)
    {
        fn();
        dirty = true;
    }
}

public abstract class State<T> : State where T : StatefulWidget
{
    public T Widget => (T)widget;

    public virtual void UpdateWidget(T oldWidget) { }
    internal override void UpdateFrom(StatefulWidget oldWidget) => UpdateWidget((T)oldWidget);
}

/// <summary>One mounted widget: its state if it has one, its parent and its mounted children.</summary>
public sealed class BuildContext
{
    internal BuildContext(Widget widget, BuildContext? parent)
    {
        Widget = widget;
        Parent = parent;
    }

    internal Widget Widget { get; private set; }
    internal BuildContext? Parent { get; }
    internal State? State { get; private set; }
    internal List<BuildContext> Children { get; private set; } = new();

    internal IEnumerable<BuildContext> Subtree() => Children.SelectMany(c => c.Subtree()).Prepend(this);

    internal static BuildContext Mount(Widget widget, BuildContext? parent)
    {
        var element = new BuildContext(widget, parent);
        if (widget is StatefulWidget stateful)
        {
            element.State = stateful.CreateState();
            element.State.widget = stateful;
            element.State.InitState();
        }
        element.BuildChildren();
        return element;
    }

    /// <summary>Builds the widget's children and matches each with the old child at the same place:
    /// the same type keeps its element, any other is disposed and the new one mounted.</summary>
    internal void BuildChildren()
    {
        IEnumerable<Widget?> built;
        if (State != null)
        {
            State.dirty = false;
            built = [State.Build(this)];
        }
        else if (Widget is StatelessWidget stateless)
            built = [stateless.Build(this)];
        else
            built = ChildWidgets();

        var old = Children;
        Children = built.OfType<Widget>().Select((child, i) => i < old.Count ? old[i].Update(child, this) : Mount(child, this)).ToList();
        foreach (var gone in old.Skip(Children.Count)) gone.Unmount();
    }

    private BuildContext Update(Widget widget, BuildContext parent)
    {
        if (widget.GetType() != Widget.GetType())
        {
            Unmount();
            return Mount(widget, parent);
        }
        var oldWidget = Widget;
        Widget = widget;
        if (State != null)
        {
            State.widget = (StatefulWidget)widget;
            State.UpdateFrom((StatefulWidget)oldWidget);
        }
        BuildChildren();
        return this;
    }

    /// <summary>A plain widget's children are the widgets among its properties; a grid builds its items.</summary>
    private IEnumerable<Widget?> ChildWidgets() => Widget is GridView grid
        ? Enumerable.Range(0, grid.ItemCount).Select(i => grid.ItemBuilder(this, i))
        : Widget.GetType().GetProperties().SelectMany(p => p.GetValue(Widget) switch
        {
            Widget child => [child],
            IEnumerable<Widget?> children => children,
            _ => Enumerable.Empty<Widget?>()
        });

    internal void Unmount()
    {
        foreach (var child in Children) child.Unmount();
        State?.Dispose();
    }

    /// <summary>Rebuilds the states marked dirty, outermost first; true when any was.</summary>
    internal bool RebuildDirty()
    {
        if (State?.dirty == true)
        {
            BuildChildren();
            return true;
        }
        return Children.ToList().Aggregate(false, (any, child) => child.RebuildDirty() | any);
    }
}
