/*
 * Turns detected scrap into messages: a boxed table in the plugin log and a HUD tip for each item.
 * The tips start one second after the report and are spaced five seconds apart. The class also
 * logs, for the current level, the chance that one spawned item lands on a target value.
 * SpawnedScrapItem carries a detected object and its tile name, and it reads the name and value
 * from the live object when they are accessed.
 */
using System.Collections;
using BepInEx.Logging;
using GameNetcodeStuff;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ScrapValueDetector;

internal static class NotificationManager
{
    readonly static WaitForSeconds _waitForSeconds5 = new(5);
    readonly static WaitForSeconds _waitForSeconds1 = new(1);

    public static void ReportAllProbabilities()
    {
        var items = new List<Item>();
        var weights = new List<int>();
        var lines = new List<string>();

        foreach (var spawnable in RoundManager.Instance.currentLevel.spawnableScrap)
        {
            items.Add(spawnable.spawnableItem);
            weights.Add(spawnable.rarity);
        }
        var rarityTotal = weights.Sum();
        var totalWithRange = 0f;
        for (int i = 0; i < items.Count; i += 1)
        {
            // Chance of picking this item; for example, rarities of 30 and 70 give 0.3 and 0.7.
            var prob = (float)weights[i] / rarityTotal;
            var minValue = items[i].minValue;
            var maxValue = items[i].maxValue;
            // Inclusive count of possible values, so a minimum of 40 and a maximum of 59 give 20.
            var range = maxValue - minValue + 1;

            foreach (var targetValue in Plugin.Config.TargetValues)
            {
                if (targetValue >= minValue && targetValue <= maxValue)
                {
                    // Spreads the item's chance evenly over its value range: a probability of 0.3
                    // and a range of 20 give 0.015 for one target.
                    var localProb = prob / range;
                    // Summed over every matching item and target pair, so a target listed twice is
                    // counted once per entry.
                    totalWithRange += localProb;

                    lines.Add($"{i}, {minValue}, {maxValue}, {localProb:N4}, {items[i].itemName}");
                }
            }
        }
        lines.Add($"Total: {totalWithRange}");

        foreach (var line in BoxTableFormatter.FormatBoxTable(
            "Probabilities", lines.ToArray(), 40, 80
        ))
        {
            Plugin.Log.LogInfo(line);
        }
    }

    public static void Report(SpawnedScrapItem[] items)
    {
        ReportConsole(items);
        ReportHUD(items);
    }

    private static void ReportHUD(SpawnedScrapItem[] items)
    {
        // Runs on the HUD manager, so the delay and spacing use its coroutine.
        HUDManager.Instance.StartCoroutine(
            DelayedHUDReporterCoroutine(items)
        );
    }

    private static IEnumerator DelayedHUDReporterCoroutine(SpawnedScrapItem[] items)
    {
        // The first tip waits one second, and each tip then holds the next one back by five
        // seconds.
        yield return _waitForSeconds1;

        foreach (var item in items)
        {
            HUDManager.Instance.DisplayTip(
                $"OMFG! Lucky scrap spawned!",
                $"{item.Name} worth ${item.Value}\n"
                + $"Located in {item.TileName}"
            );
            yield return _waitForSeconds5;
        }
    }

    private static void ReportConsole(SpawnedScrapItem[] items)
    {
        const string title = "< Scrap Value Detector >";
        // Sized for up to three rows per item: a blank separator, a name line and a location line.
        var rows = new List<string>(items.Length * 3);
        for (var i = 0; i < items.Length; i++)
        {
            var item = items[i];
            if (i != 0)
            {
                // Puts a blank row between items, but not before the first one.
                rows.Add("");
            }
            rows.Add($"Detected {item.Name} Worth ${item.Value}");
            rows.Add($"Located in {item.TileName}");
        }
        // An empty report still logs a table saying that nothing matched.
        if (items.Length == 0)
        {
            rows.Add("No valuable items detected");
        }

        foreach (var line in BoxTableFormatter.FormatBoxTable(title, rows.ToArray(), 40, 80))
        {
            Plugin.Log.LogInfo(line);
        }
    }
}

/// <summary>
/// Holds the object reference, so Name and Value read the object's current properties on each
/// access instead of keeping a snapshot.
/// </summary>
internal readonly struct SpawnedScrapItem(GrabbableObject GrabbableObject, string TileName)
{
    private readonly GrabbableObject grabbableObject = GrabbableObject;

    public Item Item => grabbableObject.itemProperties;

    public string Name => Item.itemName;

    public int Value => grabbableObject.scrapValue;

    public string TileName { get; } = TileName;
}
