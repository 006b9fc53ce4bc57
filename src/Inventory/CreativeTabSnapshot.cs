namespace PlayerInvUI.Inventory;

/// <summary>
/// Immutable snapshot of a creative-inventory tab's metadata.
/// </summary>
public sealed record CreativeTabSnapshot(
    int Index,
    string? Code,
    string? Name,
    double PaddingTop,
    bool IsVanilla = false);
