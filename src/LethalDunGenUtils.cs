/*
 * Finds the generated dungeon and collects each DunGen tile with its world-space bounds, so
 * callers can map a scrap item's position to the room it lies in. The parameterless
 * FindTilesAndBounds starts from RoundManager.Instance. A missing root yields an empty set, and
 * lookups in that set return null.
 */
using DunGen;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ScrapValueDetector;

internal static class LethalDunGenUtils
{
    public static GameObject FindDungeonRoot(this RoundManager self)
    {
        GameObject dungeonRoot = null;
        if (self.dungeonGenerator != null)
        {
            // The generator's own root is preferred, and the fixed scene path is used only when
            // that root is missing.
            dungeonRoot = self.dungeonGenerator.Root;
        }
        if (dungeonRoot == null)
        {
            dungeonRoot = GameObject.Find("/Systems/LevelGeneration/LevelGenerationRoot");
        }

        return dungeonRoot;
    }

    public static TilesAndBounds FindTilesAndBounds(GameObject dungeonRoot)
    {
        if (dungeonRoot == null)
        {
            return new TilesAndBounds([]);
        }
        var list = new List<(Tile, Bounds)>();
        foreach (var tile in dungeonRoot.GetComponentsInChildren<Tile>())
        {
            list.Add((
                tile,
                tile.OverrideAutomaticTileBounds
                ? UnityUtil.TransformBounds(tile.transform, tile.TileBoundsOverride)
                : tile.Bounds
            ));
        }

        return new TilesAndBounds(list.ToArray());
    }

    public static TilesAndBounds FindTilesAndBounds()
    {
        var dungeonRoot = FindDungeonRoot(RoundManager.Instance);
        if (dungeonRoot == null)
        {
            return new TilesAndBounds([]);
        }
        return FindTilesAndBounds(dungeonRoot);
    }

    public class TilesAndBounds(ValueTuple<Tile, Bounds>[] list)
    {
        public Tile? FindTileContaining(GrabbableObject item)
        {
            // Tiles are tested in child order and the first match wins, so overlapping bounds
            // resolve to the earlier tile.
            foreach (var (tile, bounds) in list)
            {
                if (bounds.Contains(item.transform.position))
                {
                    return tile;
                }
            }

            return null;
        }
    }
}
