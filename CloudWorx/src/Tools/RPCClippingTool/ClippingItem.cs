/*
 * Immutable pair of a clipping index and whether that clipping is enabled, both fixed at
 * construction.
 */
using System;

namespace CloudWorx.Tools.RPCClippingTool;

/// <summary>
/// Setted clipping item
/// </summary>
internal class ClippingItem
{
    public ClippingItem(int index, bool isEnabled)
    {
        Index = index;
        IsEnabled = isEnabled;
    }

    public int Index { get; }

    public bool IsEnabled { get; }
}
