/*
 * Hooks the gift box opening RPC so that the item dropped from the box is checked against the
 * target values. A prefix records the RPC execution stage, and a postfix receives it back through
 * Harmony's __state and acts only in the Execute stage. A coroutine then waits for the spawned
 * object to sync, reads its value and dungeon tile, and reports a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ScrapValueDetector;

[HarmonyPatch(typeof(GiftBoxItem))]
internal static class GiftBoxPatch
{
    [HarmonyPrefix]
    [HarmonyPatch("OpenGiftBoxClientRpc")]
    private static void OpenGiftBoxClientRpcPrefix(
        // instance:
        GiftBoxItem __instance,
        // original args:
        Unity.Netcode.NetworkObjectReference netObjectRef,
        int presentValue,
        Vector3 startFallingPos,
        // return:
        out Unity.Netcode.NetworkBehaviour.__RpcExecStage __state
        )
    {
        // Read before the original body runs and handed to the postfix, which reacts only to the
        // Execute stage.
        __state = __instance.__rpc_exec_stage;
    }

    [HarmonyPostfix]
    [HarmonyPatch("OpenGiftBoxClientRpc")]
    private static void OpenGiftBoxClientRpcPostfix(
        // instance:
        GiftBoxItem __instance,
        // original args:
        Unity.Netcode.NetworkObjectReference netObjectRef,
        int presentValue,
        Vector3 startFallingPos,
        // trailing args:
        Unity.Netcode.NetworkBehaviour.__RpcExecStage __state
        )
    {
        // Only the Execute-stage pass starts the detection coroutine; passes in any other stage
        // return here.
        if (__state != Unity.Netcode.NetworkBehaviour.__RpcExecStage.Execute)
        {
            return;
        }

        // Started on the gift box's own MonoBehaviour, so the coroutine is tied to that object.
        __instance.StartCoroutine(__instance.DetectValuableScrap(netObjectRef));
    }
}

internal static class GiftBoxExtensions
{
    /// <summary>
    /// Cached once and reused by every poll, giving about 0.03 s between attempts to resolve the
    /// reference.
    /// </summary>
    readonly static WaitForSeconds _waitForSeconds0_03 = new(0.03f);

    public static System.Collections.IEnumerator DetectValuableScrap(this GiftBoxItem self, Unity.Netcode.NetworkObjectReference netObjectRef)
    {
        Unity.Netcode.NetworkObject? netObject = null;

        // wait for network object to sync:
        var startTime = Time.realtimeSinceStartup;
        // Polls for up to 8 seconds of real time, because TryGet fails until the object exists on
        // this client.
        while (Time.realtimeSinceStartup - startTime < 8f
            && !netObjectRef.TryGet(out netObject))
        {
            yield return _waitForSeconds0_03;
        }

        // A null object here means the 8-second limit passed without the object syncing.
        if (netObject == null)
        {
            // timeout synching.
            yield break;
        }
        // Lets the rest of the frame finish before the component and its scrap value are read.
        yield return new WaitForEndOfFrame();

        if (!netObject.TryGetComponent<GrabbableObject>(out var grabbableObj))
        {
            yield break;
        }

        var tilesAndBounds = LethalDunGenUtils.FindTilesAndBounds();

        if (!Plugin.Config.TargetValues.Contains(grabbableObj.scrapValue))
        {
            yield break;
        }

        // A position outside every tile gives null, which PrettyName turns into "unknown".
        var tile = tilesAndBounds.FindTileContaining(grabbableObj);
        var tileName = tile.PrettyName();
        var scrapItem = new SpawnedScrapItem(grabbableObj, tileName);

        // The match goes out as a one-element array, through the same report path as round-start
        // detections.
        NotificationManager.Report([scrapItem]);
    }
}
