// Does the host's part: loads the plug-in as the BepInEx loader would, plays a round on the
// stand-ins in stubs/, and so prints what the plug-in logs and the tips the HUD shows.
// Usage: dotnet run --project example -- [scrap values, such as 69,12,420] [present value]
using ScrapValueDetector;
using UnityEngine;
using UnityEngine.InputSystem;

var scrapValues = (args.Length > 0 ? args[0] : "69,12,420").Split(',').Select(int.Parse).ToArray();
var presentValue = args.Length > 1 ? int.Parse(args[1]) : 77;

// The loader adds the plug-in to a GameObject, and the engine calls its Awake.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();

var level = new Level();
level.SyncScrap(scrapValues);
level.OpenGiftBox(presentValue);
Level.StepUntilIdle();

// The detect key, pressed as the keyboard would, then a regular ping.
InputAction.Press("<Keyboard>/equals");
PrintScan("Scan after '=':");
level.Hud.PingScan_performed(default);
PrintScan("Scan after a regular ping:");

void PrintScan(string title)
{
    Level.Steps(5);
    Console.WriteLine(title);
    foreach (var shown in level.Hud.ShownScanElements())
    {
        Console.WriteLine("  " + shown);
    }
}
