// The host's part of a round, on the stand-ins in stubs/: the HUD with its local player and
// camera, a RoundManager whose dungeon root holds two tiles, a current level with its spawnable
// scrap, and the RPCs that the game receives as a client.
using DunGen;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class Level
{
    // A place in each tile, then one outside every tile. The player looks at them from the origin.
    public static readonly Vector3[] Places = [new(0, 0, 10), new(0, 0, 30), new(0, 0, 50)];

    public readonly PlayerControllerB Player;
    public readonly HUDManager Hud;
    public readonly RoundManager RoundManager;

    public Level()
    {
        Player = new GameObject("Player").AddComponent<PlayerControllerB>();
        Player.gameplayCamera = new GameObject("Camera").AddComponent<Camera>();
        Player.gameplayCamera.transform.parent = Player.transform;
        Hud = new GameObject("HUDManager").AddComponent<HUDManager>();
        Hud.localPlayer = Player;

        var dungeon = new GameObject("DungeonGenerator").AddComponent<RuntimeDungeon>();
        dungeon.Root = new GameObject("LevelGenerationRoot");
        AddTile(dungeon.Root, "Hallway(Clone)", Places[0]).Bounds = new Bounds(Places[0], new Vector3(10, 10, 10));
        var storage = AddTile(dungeon.Root, "Storage", Places[1]);
        storage.OverrideAutomaticTileBounds = true;
        storage.TileBoundsOverride = new Bounds(new Vector3(0, 0, 0), new Vector3(10, 10, 10));

        RoundManager = new GameObject("RoundManager").AddComponent<RoundManager>();
        RoundManager.dungeonGenerator = dungeon;
        RoundManager.currentLevel = new SelectableLevel
        {
            spawnableScrap = [Scrap("Golden cup", 10, 60, 79), Scrap("Large axle", 20, 10, 29), Scrap("Gold bar", 20, 400, 449)],
        };
    }

    /// <summary>
    /// An item of the level's scrap kind number kind (in turn), with its scan node.
    /// </summary>
    public NetworkObject AddScrap(int kind, Vector3 position, bool spawned = true)
    {
        var scrapKinds = RoundManager.currentLevel.spawnableScrap;
        var item = scrapKinds[kind % scrapKinds.Count].spawnableItem;
        var scrap = new GameObject(item.itemName).AddComponent<GrabbableObject>();
        scrap.itemProperties = item;
        scrap.transform.position = position;
        var node = new GameObject("ScanNode").AddComponent<ScanNodeProperties>();
        node.transform.parent = scrap.transform;
        node.transform.position = position;
        node.nodeType = 2;
        node.headerText = item.itemName;
        var netObject = scrap.gameObject.AddComponent<NetworkObject>();
        if (spawned)
        {
            netObject.Spawn();
        }
        return netObject;
    }

    /// <summary>
    /// Spawns an item for each value, in turn in each place, and syncs the values as a client
    /// receives them (Execute), or as the call that only sends them (Send).
    /// </summary>
    public void SyncScrap(int[] values, NetworkBehaviour.__RpcExecStage stage = NetworkBehaviour.__RpcExecStage.Execute)
    {
        var spawnedScrap = values.Select((_, i) => new NetworkObjectReference(AddScrap(i, Places[i % Places.Length]))).ToArray();
        RoundManager.__rpc_exec_stage = stage;
        RoundManager.SyncScrapValuesClientRpc(spawnedScrap, values);
    }

    /// <summary>
    /// Opens a gift box as a client receives it; its present, bound for the storage tile, is
    /// spawned on this client a few frames later.
    /// </summary>
    public void OpenGiftBox(int presentValue)
    {
        var box = new GameObject("Gift").AddComponent<GiftBoxItem>();
        var present = AddScrap(0, default, spawned: false);
        box.__rpc_exec_stage = NetworkBehaviour.__RpcExecStage.Execute;
        box.OpenGiftBoxClientRpc(new NetworkObjectReference(present), presentValue, Places[1]);
        Steps(3);
        present.Spawn();
    }

    public static void Steps(int frames)
    {
        for (int i = 0; i < frames; i += 1)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// Steps frames until no coroutine is left, so every tip has shown.
    /// </summary>
    public static void StepUntilIdle()
    {
        while (Engine.RunningCoroutines > 0)
        {
            Engine.Step();
        }
    }

    public static Tile AddTile(GameObject root, string name, Vector3 position)
    {
        var tile = new GameObject(name).AddComponent<Tile>();
        tile.transform.parent = root.transform;
        tile.transform.position = position;
        return tile;
    }

    private static SpawnableItemWithRarity Scrap(string name, int rarity, int minValue, int maxValue) => new()
    {
        spawnableItem = new Item { itemName = name, minValue = minValue, maxValue = maxValue },
        rarity = rarity,
    };
}
