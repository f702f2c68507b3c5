/*
 * BepInEx entry point that, on Awake, stores the logger, creates the detect key binding and wires
 * it to the HUD handler, loads the config, and applies every Harmony patch in the assembly. Its
 * static members give the other classes access to the logger and the config.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LethalCompanyInputUtils.Api;

namespace ScrapValueDetector;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency("com.rune580.LethalCompanyInputUtils", BepInDependency.DependencyFlags.HardDependency)]
public class Plugin : BaseUnityPlugin
{
    internal static new ManualLogSource Log = null!;
    internal static new Config Config { get; private set; } = null!;
    internal static ScrapValueDetectorInputActions InputActionsInstance = null!;

    private static Harmony? Harmony;


    private void Awake()
    {
        Log = base.Logger;
        InputActionsInstance = new ScrapValueDetectorInputActions();
        // HUDManager.Instance is read on each key press, not at startup, so it can be null at that
        // point; the handler checks for this.
        InputActionsInstance.DetectKey.performed += context => HUDManager.Instance.DetectValuableScrap_performed(context);
        // The config is built before patching because the patches read Plugin.Config.TargetValues.
        Config = new Config(base.Config);

        Harmony = new Harmony(MyPluginInfo.PLUGIN_NAME);
        Harmony.PatchAll();
    }
}
