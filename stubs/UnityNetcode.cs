// Stand-in for Unity.Netcode: the RPC stage a call runs in, and network objects that a reference
// resolves to once they are spawned.
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Unity.Netcode;

public class NetworkBehaviour : MonoBehaviour
{
    /// <summary>
    /// Send: the call only sends the RPC. Execute: a client received it and runs its body.
    /// </summary>
    public enum __RpcExecStage { Send, Execute }

    public __RpcExecStage __rpc_exec_stage;
}

public class NetworkObject : MonoBehaviour
{
    public bool IsSpawned { get; private set; }

    public void Spawn() => IsSpawned = true;
}

public readonly struct NetworkObjectReference(NetworkObject networkObject)
{
    private readonly NetworkObject? target = networkObject;

    public bool TryGet([MaybeNullWhen(false)] out NetworkObject networkObject)
    {
        networkObject = target != null && target.IsSpawned ? target : null;
        return networkObject != null;
    }
}
