/*
 * Adds a temporary valuable-scrap scan mode to the HUD scanner. The detect key runs the normal
 * ping scan and then sets a five-second timer. While the timer is positive, the AssignNewNodes
 * prefix replaces the game's node selection with one that keeps only scrap whose value is in the
 * target list, and it adds a distance hint to each node. The Update prefix counts the timer down
 * by frame time, and a plain ping scan zeroes it. Hints from an earlier pass are stripped from
 * on-screen nodes before each assignment, so they don't pile up or linger into ordinary scans.
 */
using System;
using System.Linq;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ScrapValueDetector;

[HarmonyPatch(typeof(HUDManager))]
internal static class HUDManagerPatch
{
    [HarmonyPrefix]
    [HarmonyPatch("Update")]
    static void UpdatePrefix(HUDManager __instance)
    {
        // Checking for a value above zero keeps the timer from drifting far below zero.
        if (HUDManagerExtensions.replacePingingScanWithValuableScrapTimer > 0f)
        {
            HUDManagerExtensions.replacePingingScanWithValuableScrapTimer -= Time.deltaTime;
        }
    }

    // Main injection start here. This is the fun part!
    [HarmonyPrefix]
    [HarmonyPatch(nameof(HUDManager.AssignNewNodes))]
    static bool AssignNewNodesPrefix(
        // instance:
        HUDManager __instance,
        // parameters:
        PlayerControllerB playerScript)
    {
        // clean up previous customizations:
        foreach (var node in __instance.nodesOnScreen)
        {
            // This runs before either branch, so ordinary scans also shed hints added by an
            // earlier valuable scan.
            node.ClearDistanceHint();
        }

        if (HUDManagerExtensions.replacePingingScanWithValuableScrapTimer <= 0)
        {
            // regular old the scan:
            return true;
        }

        // discard everything else:
        HUDManagerExtensions.AssignNewValuableNodes_NoCast(__instance, playerScript);
        // Returning false skips the game's own AssignNewNodes for this call.
        return false;
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(HUDManager.PingScan_performed))]
    static void PingScan_performedPrefix(
        // parameters:
        InputAction.CallbackContext context)
    {
        // The detect key handler calls PingScan_performed before it sets the timer, so this reset
        // happens first and the new value of 5 survives; a plain scan press leaves the timer at
        // zero.
        HUDManagerExtensions.replacePingingScanWithValuableScrapTimer = 0;
    }
}

internal static class HUDManagerExtensions
{
    public static float detectorPingingScan;
    /// <summary>
    /// Seconds left during which scans show only target-valued scrap; the patches and the detect
    /// key handler share it.
    /// </summary>
    public static float replacePingingScanWithValuableScrapTimer;

    public static void AssignNewValuableNodes_NoCast(this HUDManager self, PlayerControllerB playerScript)
    {
        // Walks every ScanNodeProperties in the scene instead of casting from the player, so walls
        // don't hide matches; only the camera viewport check limits them.
        var allNodes = GameObject.FindObjectsOfType<ScanNodeProperties>();
        self.nodesOnScreen.Clear();
        self.scannedScrapNum = 0;
        foreach (ScanNodeProperties node in allNodes)
        {
            AttemptScanValuableNode(self, node, playerScript);
            // Stops once every HUD scan element is taken, so at most scanElements.Length nodes are
            // shown.
            if (self.nodesOnScreen.Count >= self.scanElements.Length)
            {
                break;
            }
        }
    }

    // revised copy of AttemptScanNode
    // this is public to make it easier to attempt patching public method with custom private logic.
    public static void AttemptScanValuableNode(this HUDManager self, ScanNodeProperties node, PlayerControllerB playerScript)
    {
        if (self.MeetsScanValuableNodeRequirements(node, playerScript))
        {
            // The requirements pass only type 2 nodes, so every node shown here counts toward the
            // scanned scrap total.
            if (node.nodeType == 2)
            {
                self.scannedScrapNum++;
            }
            if (!self.nodesOnScreen.Contains(node))
            {
                self.nodesOnScreen.Add(node);
            }
            // UI elements are assigned only while the game's playerPingingScan is non-negative;
            // otherwise the node is still recorded and still gets a hint.
            if (self.playerPingingScan >= 0f)
            {
                self.AssignNodeToUIElement(node);
            }

            node.AddDistanceHint(playerScript);
        }
    }

    public static bool MeetsScanValuableNodeRequirements(this HUDManager self, ScanNodeProperties node, PlayerControllerB playerScript)
    {
        if (node == null)
        {
            return false;
        }

        // Only type 2 nodes, the ones the scan counts as scrap, are considered.
        if (node.nodeType != 2)
        {
            return false;
        }

        // if scrapValue not in list, return false;
        if (!Plugin.Config.TargetValues.Contains(node.scrapValue))
        {
            return false;
        }

        var grabbableObj = node.GetComponentInParent<GrabbableObject>();
        if (grabbableObj == null)
        {
            return false;
        }

        // Skips the scrap that the scanning player is holding.
        if (grabbableObj.playerHeldBy == playerScript)
        {
            return false;
        }

        var camera = playerScript.gameplayCamera;

        var viewport = camera.WorldToViewportPoint(grabbableObj.transform.position);
        // Viewport x or y outside 0..1 is off screen, and a negative z is behind the camera; there
        // is no distance or line-of-sight limit.
        if (viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f || viewport.z < 0f)
        {
            return false;
        }

        return true;
    }

    public static void DetectValuableScrap_performed(this HUDManager self, InputAction.CallbackContext context)
    {
        // Reads the static instance, so a key press before the HUD exists does nothing.
        var hud = HUDManager.Instance;
        if (hud == null)
        {
            return;
        }

        // invoke pinging scan animations and logic etc etc
        hud.PingScan_performed(context);

        // briefly replace the scan that will follow
        replacePingingScanWithValuableScrapTimer = 5;
    }
}
