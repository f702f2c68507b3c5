/*
 * Hooks the round's scrap value sync RPC so that, once it executes, the level's target-value
 * probabilities are logged and every synced scrap item is checked. As in the gift box patch, the
 * prefix passes the RPC execution stage to the postfix through __state, and only the Execute stage
 * continues. Each matching item is paired with the name of the dungeon tile that contains it. All
 * matches go out in one report, even when there are none.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

namespace ScrapValueDetector;

[HarmonyPatch(typeof(RoundManager))]
internal static class RoundManagerPatch
{
    [HarmonyPrefix]
    [HarmonyPatch("SyncScrapValuesClientRpc")]
    private static void SyncScrapValuesClientRpcPrefix(
        // instance:
        RoundManager __instance,
        // original args:
        Unity.Netcode.NetworkObjectReference[] spawnedScrap,
        int[] allScrapValue,
        // return:
        out Unity.Netcode.NetworkBehaviour.__RpcExecStage __state
        )
    {
        __state = __instance.__rpc_exec_stage;
    }

    [HarmonyPostfix]
    [HarmonyPatch("SyncScrapValuesClientRpc")]
    private static void SyncScrapValuesClientRpcPostfix(
        // instance:
        RoundManager __instance,
        // original args:
        Unity.Netcode.NetworkObjectReference[] spawnedScrap,
        int[] allScrapValue,
        // trailing args:
        Unity.Netcode.NetworkBehaviour.__RpcExecStage __state
        )
    {
        if (__state != Unity.Netcode.NetworkBehaviour.__RpcExecStage.Execute)
        {
            return;
        }

        NotificationManager.ReportAllProbabilities();
        var detected = new List<SpawnedScrapItem>();
        // Tile bounds are gathered once and shared by every item lookup.
        var tilesAndBounds = LethalDunGenUtils.FindTilesAndBounds();

        for (int i = 0; i < spawnedScrap.Length; i += 1)
        {
            // References that can't yet be resolved on this client are skipped, not retried.
            if (!spawnedScrap[i].TryGet(out var netObject))
            {
                continue;
            }

            if (!netObject.TryGetComponent<GrabbableObject>(out var grabbableObj))
            {
                continue;
            }

            if (Plugin.Config.TargetValues.Contains(grabbableObj.scrapValue))
            {
                var tile = tilesAndBounds.FindTileContaining(grabbableObj);
                var tileName = tile.PrettyName();
                var scrapItem = new SpawnedScrapItem(grabbableObj, tileName);

                detected.Add(scrapItem);
            }
        }

        NotificationManager.Report(detected.ToArray());
    }
}
