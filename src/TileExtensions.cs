/*
 * Returns a tile's object name without Unity's "(Clone)" suffix, or "unknown" when the tile is
 * null.
 */
using System;
using DunGen;

internal static class TileExtensions
{
    public static string PrettyName(this Tile self)
    {
        var value = "unknown";
        // The receiver can be null because FindTileContaining returns null for positions outside
        // every tile.
        if (self != null)
        {
            value = self.name;
            if (value.EndsWith("(Clone)"))
            {
                var span = value.AsSpan();
                value = span.Slice(0, span.Length - "(Clone)".Length).Trim().ToString();
            }
        }

        return value;
    }
}
