/*
 * Hosts the creative inventory window. On open it resolves the player's creative and crafting
 * inventories, wraps the creative one in CreativeInvAccessor and tells the server both are open.
 * On close it reports both closed before base handling. Build passes the same inventories and
 * accessor to the widget tree, and the first shrink-wrap layout after each open sets the window
 * position.
 */
using PlayerInvUI.Creative.Widgets;
using PlayerInvUI.Inventory;
using PlayerInvUI.Survival.Widgets;
using Gui;
using Gui.Rendering;
using Gui.Shared;
using Gui.Widgets.Basic;
using Gui.Widgets.Events;
using Gui.Widgets.Framework;
using Gui.Widgets.Input;
using Gui.Widgets.Inventory;
using Gui.Widgets.Layout;
using Gui.Widgets.Painting;
using System;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace PlayerInvUI.Creative;

public class CreativeInventoryDialog : GuiBase
{
	public const float WindowWidth = 1085f;
	public const float WindowHeight = 685f;

	private IInventory? _creative;
	private IInventory? _crafting;
	private CreativeInvAccessor? _accessor;
	private CreativeInventoryRoot? _root;
	private bool _positionInitialized;

	public CreativeInventoryDialog(ICoreClientAPI capi) : base(capi)
	{
	}

	public override double DrawOrder => 0.2;
	/// <summary>
	/// Inputs are captured only while some widget holds focus, such as the search field during
	/// typing.
	/// </summary>
	public override bool CaptureAllInputs() => FocusManager.PrimaryFocus != null;
	public override bool PrefersUngrabbedMouse => true;

	protected override WindowConfig CreateWindowConfig() => new()
	{
		Draggable = true,
		Resizable = false
	};

	protected override Widget Build()
	{
		EnsureAccessor();
		// The accessor may be null here, in which case the root shows the unavailable message.
		_root = new CreativeInventoryRoot(capi, _creative!, _crafting!, _accessor, () => TryClose());
		return _root;
	}

	public override void OnGuiOpened()
	{
		base.OnGuiOpened();
		// Cleared on every open so the window is placed again on the next layout.
		_positionInitialized = false;
		capi.World.Player.Entity.TryStopHandAction(true, EnumItemUseCancelReason.OpenedGui);
		EnsureAccessor();
		OwnInventoryNetworking.SendOpen(capi, _creative!);
		OwnInventoryNetworking.SendOpen(capi, _crafting!);
	}

	protected override void OnShrinkWrapLayoutCompleted()
	{
		if (_positionInitialized)
			return;
		_positionInitialized = true;

		// Falls back to centring; a 1920x1080 frame gives (417.5, 197.5).
		WindowPos = ImmersiveWindowPosition.RightAnchoredOrCentered(capi, WindowWidth, WindowHeight)
			?? new OpenTK.Mathematics.Vector2(
				(capi.Render.FrameWidth - WindowWidth) / 2f,
				(capi.Render.FrameHeight - WindowHeight) / 2f);
	}

	public override void OnGuiClosed()
	{
		OwnInventoryNetworking.SendClose(capi, _creative!);
		OwnInventoryNetworking.SendClose(capi, _crafting!);
		base.OnGuiClosed();
	}

	private void EnsureAccessor()
	{
		if (_accessor != null)
			return;

		// ??= keeps inventories already found across opens.
		_creative ??= capi.World.Player.InventoryManager.GetOwnInventory(GlobalConstants.creativeInvClassName);
		_crafting ??= capi.World.Player.InventoryManager.GetOwnInventory(GlobalConstants.craftingInvClassName);
		// With no creative inventory the accessor stays null and is retried on the next call.
		if (_creative == null) return;

		try
		{
			_accessor = new CreativeInvAccessor(_creative, capi);
		}
		catch (Exception ex)
		{
			// On failure the accessor stays null, the window shows the unavailable message, and
			// the next EnsureAccessor call tries again.
			capi.Logger.Error($"[gui.playerinventory] failed to access creative inv: {ex}");
		}
	}

	public void FocusSearch()
	{
		_root?.FocusSearch(FocusManager);
	}
}
