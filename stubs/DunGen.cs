// Stand-in for the DunGen dungeon generator: the generated tiles with their bounds, and the root
// that holds them.
using UnityEngine;

namespace DunGen;

public class Tile : MonoBehaviour
{
    public bool OverrideAutomaticTileBounds;
    public Bounds TileBoundsOverride; // local to the tile
    public Bounds Bounds; // in world space
}

public static class UnityUtil
{
    public static Bounds TransformBounds(Transform transform, Bounds bounds) =>
        new(transform.position + bounds.center, bounds.size);
}

public class RuntimeDungeon : MonoBehaviour
{
    public GameObject? Root;
}
