using BepInEx.Configuration;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace ScrapValueDetector.Tests;

/// <summary>
/// Loads the plug-in once, as its loader does, with a .cfg written before it.
/// </summary>
public class LoadedPlugin
{
    public LoadedPlugin()
    {
        Directory.CreateDirectory("BepInEx/config");
        // The file must exist before AddComponent, because the BaseUnityPlugin constructor reads
        // the .cfg; the "x" entry is the one that fails to parse.
        File.WriteAllText("BepInEx/config/Wellenor.ScrapValueDetector.cfg", "[General]\nTargetValues = 69, x,420\n");
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }
}

/// <summary>
/// xUnit builds the fixture once for every test class in the "Plugin" collection.
/// </summary>
[CollectionDefinition("Plugin")]
public class PluginCollection : ICollectionFixture<LoadedPlugin>;

[Collection("Plugin")]
public class PluginTests
{
    private readonly Level level;

    public PluginTests()
    {
        // This drops earlier tests' objects and waiting coroutines, so scans and StepUntilIdle see
        // only this level.
        Engine.Clear();
        level = new Level();
    }

    [Fact]
    public void StartTakesTargetValuesFromTheCfgAndDropsEntriesThatDoNotParse()
    {
        Assert.Equal([69, 420], Plugin.Config.TargetValues);
    }

    [Fact]
    public void MissingKeyIsWrittenWithItsDefault()
    {
        // A fresh path has no file, so Bind finds no key and writes the default.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");

        var defaults = new Config(new ConfigFile(path)).TargetValues;

        Assert.NotEmpty(defaults);
        Assert.Contains("TargetValues = ", File.ReadAllText(path));
        // A second ConfigFile must read the written line back as the same values.
        Assert.Equal(defaults, new Config(new ConfigFile(path)).TargetValues);
    }

    [Fact]
    public void LevelSyncReportsOnlyTargetValuedScrapWithTileAndOneTipEach()
    {
        // Kinds go in turn: 69 is a Golden cup at z=10 inside the Hallway bounds, 12 a Large axle
        // in Storage, and 420 a Gold bar at z=50, outside every tile.
        var output = Capture(() => level.SyncScrap([69, 12, 420]));

        Assert.Contains("Detected Golden cup Worth $69", output);
        Assert.Contains("Located in Hallway ", output);
        Assert.Contains("Detected Gold bar Worth $420", output);
        Assert.Contains("Located in unknown ", output);
        Assert.DoesNotContain("$12", output);
        // Splitting on "[Tip]" yields one more piece than there are tips.
        Assert.Equal(2, output.Split("[Tip]").Length - 1);
    }

    [Fact]
    public void LevelSyncWithNoMatchLogsThePlaceholderAndASendReportsNothing()
    {
        Assert.Contains("No valuable items detected", Capture(() => level.SyncScrap([12, 13])));
        // In the Send stage SyncScrapValuesClientRpc returns before setting any value.
        Assert.Equal("", Capture(() => level.SyncScrap([69], NetworkBehaviour.__RpcExecStage.Send)));
    }

    [Fact]
    public void LateGiftBoxPresentIsReportedOnlyWithATargetValue()
    {
        // The present resolves three frames late and lands at z=30, inside Storage's override
        // bounds.
        var output = Capture(() => level.OpenGiftBox(420));
        Assert.Contains("Detected Golden cup Worth $420", output);
        Assert.Contains("Located in Storage ", output);

        Assert.DoesNotContain("Scrap Value Detector", Capture(() => level.OpenGiftBox(77)));
    }

    [Fact]
    public void DetectKeyScansOnlyTargetScrapInViewNotHeldWithDistancesUntilARegularPing()
    {
        // The cup sits at z=10 and the axle at z=30; the held cup and the 420 cup at z=-20, behind
        // the camera, must be skipped.
        level.SyncScrap([69, 12]);
        var held = level.AddScrap(0, new Vector3(0, 0, 5)).gameObject.GetComponent<GrabbableObject>()!;
        held.SetScrapValue(69);
        held.playerHeldBy = level.Player;
        level.AddScrap(0, new Vector3(0, 0, -20)).gameObject.GetComponent<GrabbableObject>()!.SetScrapValue(420);

        InputAction.Press("<Keyboard>/equals");
        Level.Steps(3);
        Assert.Equal(["Golden cup: Value: $69 (distance: 10.0)"], level.Hud.ShownScanElements());

        // The ping frees every element and Update rescans all four nodes in creation order.
        level.Hud.PingScan_performed(default);
        Level.Steps(3);
        Assert.Equal(
            ["Golden cup: Value: $69", "Large axle: Value: $12", "Golden cup: Value: $69", "Golden cup: Value: $420"],
            level.Hud.ShownScanElements());
    }

    [Fact]
    public void LevelSyncLogsTheOddsOfEachTargetByRarityShareOverRangeSize()
    {
        var output = Capture(() => level.SyncScrap([1]));

        // Rarities 10, 20, 20 of 50; 69 lies in 60..79 and 420 in 400..449.
        Assert.Contains("│ 0, 60, 79, 0.0100, Golden cup ", output);
        Assert.Contains("│ 2, 400, 449, 0.0080, Gold bar ", output);
        Assert.DoesNotContain("Large axle", output);
        // 10/50 over 20 values is 0.01 and 20/50 over 50 values is 0.008, so the total is 0.018.
        Assert.Contains($"Total: {0.2f / 20 + 0.4f / 50}", output);
    }

    /// <summary>
    /// What the plug-in logs and the HUD shows while the action runs and until every tip has shown.
    /// </summary>
    private static string Capture(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // StepUntilIdle lets delayed coroutines print inside the capture; the finally block
            // restores the console even when an assert fails.
            action();
            Level.StepUntilIdle();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
