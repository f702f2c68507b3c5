// Stand-in for the game's own classes that the plug-in patches and reads. Each does the part of
// the game's work that the plug-in rests on: items and their values, the RPCs a client receives,
// the level's scrap table and the HUD's scan and tips.
using System.Collections;
using DunGen;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public Camera gameplayCamera = null!;
    }
}

public class Item : ScriptableObject
{
    public string itemName = "";
    public int minValue;
    public int maxValue;
}

public class GrabbableObject : NetworkBehaviour
{
    public Item itemProperties = null!;
    public int scrapValue;
    public PlayerControllerB? playerHeldBy;

    /// <summary>
    /// The game's way to set a value: the item's scan node shows it too.
    /// </summary>
    public void SetScrapValue(int setValueTo)
    {
        scrapValue = setValueTo;
        foreach (var node in gameObject.GetComponentsInChildren<ScanNodeProperties>())
        {
            node.scrapValue = setValueTo;
            node.subText = $"Value: ${setValueTo}";
        }
    }
}

public class GiftBoxItem : GrabbableObject
{
    /// <summary>
    /// Gives the present its value and position once the reference resolves on this client.
    /// </summary>
    public void OpenGiftBoxClientRpc(NetworkObjectReference netObjectRef, int presentValue, Vector3 startFallingPos)
    {
        if (__rpc_exec_stage == __RpcExecStage.Execute)
        {
            StartCoroutine(SetUpPresent(netObjectRef, presentValue, startFallingPos));
        }
    }

    private static IEnumerator SetUpPresent(NetworkObjectReference netObjectRef, int presentValue, Vector3 startFallingPos)
    {
        NetworkObject? present;
        while (!netObjectRef.TryGet(out present))
        {
            yield return null;
        }
        present.transform.position = startFallingPos;
        present.gameObject.GetComponent<GrabbableObject>()?.SetScrapValue(presentValue);
    }
}

public class SpawnableItemWithRarity
{
    public Item spawnableItem = null!;
    public int rarity;
}

public class SelectableLevel : ScriptableObject
{
    public List<SpawnableItemWithRarity> spawnableScrap = [];
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance = null!;
    public RuntimeDungeon? dungeonGenerator;
    public SelectableLevel currentLevel = null!;

    private void Awake() => Instance = this;

    /// <summary>
    /// Sets each item that resolves on this client to its value.
    /// </summary>
    public void SyncScrapValuesClientRpc(NetworkObjectReference[] spawnedScrap, int[] allScrapValue)
    {
        if (__rpc_exec_stage != __RpcExecStage.Execute)
        {
            return;
        }
        for (int i = 0; i < spawnedScrap.Length; i += 1)
        {
            if (spawnedScrap[i].TryGet(out var netObject) && netObject.TryGetComponent<GrabbableObject>(out var item))
            {
                item.SetScrapValue(allScrapValue[i]);
            }
        }
    }
}

public class ScanNodeProperties : MonoBehaviour
{
    public int nodeType; // 2 is scrap
    public int scrapValue;
    public string headerText = "";
    public string subText = "";
}

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance = null!;
    public PlayerControllerB localPlayer = null!;
    public List<ScanNodeProperties> nodesOnScreen = [];
    public int scannedScrapNum;
    public RectTransform[] scanElements = [new(), new(), new(), new(), new(), new(), new(), new()];
    public Dictionary<RectTransform, ScanNodeProperties> scanNodes = [];
    public float playerPingingScan = -1f; // below zero: no ping

    private void Awake() => Instance = this;

    /// <summary>
    /// While a ping lasts, counts it down and scans for the local player.
    /// </summary>
    private void Update()
    {
        if (playerPingingScan >= 0f)
        {
            AssignNewNodes(localPlayer);
            playerPingingScan -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Only starts a ping and frees every scan element; the scan itself follows in Update.
    /// </summary>
    public void PingScan_performed(InputAction.CallbackContext context)
    {
        playerPingingScan = 0.3f;
        scanNodes.Clear();
    }

    /// <summary>
    /// The regular scan: lists every scan node in the scene and counts the scrap ones, showing
    /// them only while pinging.
    /// </summary>
    public void AssignNewNodes(PlayerControllerB playerScript)
    {
        nodesOnScreen.Clear();
        scannedScrapNum = 0;
        foreach (var node in FindObjectsOfType<ScanNodeProperties>())
        {
            nodesOnScreen.Add(node);
            if (node.nodeType == 2)
            {
                scannedScrapNum++;
            }
            if (playerPingingScan >= 0f)
            {
                AssignNodeToUIElement(node);
            }
        }
    }

    /// <summary>
    /// Shows the node in a free scan element, one element a node.
    /// </summary>
    public void AssignNodeToUIElement(ScanNodeProperties node)
    {
        var free = scanElements.FirstOrDefault(element => !scanNodes.ContainsKey(element));
        if (free != null && !scanNodes.ContainsValue(node))
        {
            scanNodes[free] = node;
        }
    }

    /// <summary>
    /// What the scan elements show: each node's header and current sub text.
    /// </summary>
    public string[] ShownScanElements() => scanElements.Where(scanNodes.ContainsKey)
        .Select(element => $"{scanNodes[element].headerText}: {scanNodes[element].subText.Replace('\n', ' ')}").ToArray();

    public void DisplayTip(string headerText, string bodyText) =>
        Console.WriteLine($"[Tip] {headerText} | {bodyText.Replace('\n', ' ')}");
}
