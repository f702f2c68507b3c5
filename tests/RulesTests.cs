/*
 * Checks the plug-in's helpers on their own: box table width and wrapping, line wrapping, tile
 * names, and which tile's bounds hold an item. Only the tile search reads the scene, so that test
 * clears it first.
 */
using DunGen;
using ScrapValueDetector;
using UnityEngine;
using Xunit;

// Harmony patches the process once and the engine's scene is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScrapValueDetector.Tests;

public class RulesTests
{
    [Fact]
    public void BoxTableWidthIsClampedAndLongRowsWrapInsideTheBorder()
    {
        // Short content is expected to pad out to 40 and long content to stop at 80.
        var narrow = BoxTableFormatter.FormatBoxTable("title", ["short"], 40, 80).ToArray();
        Assert.All(narrow, line => Assert.Equal(40, line.Length));

        var longRow = string.Join(" ", Enumerable.Repeat("word", 40));
        var wide = BoxTableFormatter.FormatBoxTable("title", [longRow], 40, 80).ToArray();
        Assert.All(wide, line => Assert.Equal(80, line.Length));
        // Skipping the top border, header, separator and bottom border leaves only the wrapped
        // body rows.
        var body = wide[3..^1];
        Assert.True(body.Length > 1);
        Assert.All(body, line => Assert.Matches("^│ (word ?)+ *│$", line));
    }

    [Fact]
    public void BoxTableHeaderIsCentredWithAnOddSpaceOnTheRight()
    {
        var table = BoxTableFormatter.FormatBoxTable("abc", [], 10, 10).ToArray();

        // Width 10 leaves 8 inner columns; "abc" leaves 5 spaces, split 2 on the left and 3 on the
        // right.
        Assert.Equal(["╒════════╕", "│  abc   │", "╞════════╡", "╘════════╛"], table);
    }

    [Fact]
    public void WrapLinesBreaksAtTheLastSpaceOrHardWithoutOne()
    {
        Assert.Equal(["aaa", "bbb"], "aaa bbb".WrapLines(5));
        Assert.Equal(["abcde", "fg"], "abcdefg".WrapLines(5));
    }

    [Fact]
    public void PrettyNameStripsCloneAndNoTileReadsUnknown()
    {
        Assert.Equal("Hallway", new GameObject("Hallway (Clone)").AddComponent<Tile>().PrettyName());
        // PrettyName is called on a null tile as an extension method and must still return a name.
        Assert.Equal("unknown", ((Tile?)null)!.PrettyName());
    }

    [Fact]
    public void FindTileContainingMovesOverrideBoundsIntoWorldSpaceAndTheFirstTileWins()
    {
        Engine.Clear();
        var root = new GameObject("Root");
        var first = Level.AddTile(root, "Tile", new Vector3(0, 0, 0));
        first.Bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(10, 10, 10));
        var moved = Level.AddTile(root, "Tile", new Vector3(100, 0, 0));
        moved.OverrideAutomaticTileBounds = true;
        moved.TileBoundsOverride = new Bounds(new Vector3(0, 0, 0), new Vector3(10, 10, 10));
        // This tile repeats the first tile's bounds, so the point (1,1,1) tests that the earlier
        // tile wins.
        Level.AddTile(root, "Tile", new Vector3(0, 0, 0)).Bounds = first.Bounds;

        var tiles = LethalDunGenUtils.FindTilesAndBounds(root);

        // The override is centred on the tile's origin, so its world centre is (100,0,0).
        Assert.Same(moved, tiles.FindTileContaining(ItemAt(new Vector3(100, 0, 0))));
        Assert.Same(first, tiles.FindTileContaining(ItemAt(new Vector3(1, 1, 1))));
        // (50,0,0) lies outside all three boxes.
        Assert.Null(tiles.FindTileContaining(ItemAt(new Vector3(50, 0, 0))));
    }

    private static GrabbableObject ItemAt(Vector3 position)
    {
        var item = new GameObject("Item").AddComponent<GrabbableObject>();
        item.transform.position = position;
        return item;
    }
}
