// Stand-in for Unity Netcode in one process, as on a host (Unity.Netcode, its Components,
// Unity.Collections' FixedString64Bytes) and Unity.VisualScripting's GetComponent. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        internal static NetworkManager Instance;

        public NetworkConfig NetworkConfig = new NetworkConfig();

        public static NetworkManager Singleton => Instance ? Instance : null;

        [field: NonSerialized] public bool IsHost { get; private set; }
        [field: NonSerialized] public bool IsServer { get; private set; }
        [field: NonSerialized] public bool IsClient { get; private set; }
        [field: NonSerialized] public bool IsListening { get; private set; }
        [field: NonSerialized] public ulong LocalClientId { get; private set; }

        private void Awake() => Instance = this;

        // Spawns the scene's network objects, then the local player from NetworkConfig.PlayerPrefab.
        public bool StartHost()
        {
            IsHost = IsServer = IsClient = IsListening = true;
            LocalClientId = 0;
            foreach (NetworkObject sceneObject in EngineLoop.Components.OfType<NetworkObject>().ToList())
            {
                if (!sceneObject.IsSpawned)
                {
                    sceneObject.Spawn();
                }
            }

            if (NetworkConfig.PlayerPrefab != null)
            {
                Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnAsPlayerObject(LocalClientId);
            }

            return true;
        }

        /// <summary>
        /// Only the four flags drop here: spawned objects stay spawned and no despawn runs, whereas
        /// Netcode's Shutdown despawns the spawned objects.
        /// </summary>
        public void Shutdown() => IsHost = IsServer = IsClient = IsListening = false;
    }

    public class NetworkObject : MonoBehaviour
    {
        internal static ulong LastId;

        [field: NonSerialized] public ulong NetworkObjectId { get; private set; }
        [field: NonSerialized] public ulong OwnerClientId { get; private set; }
        [field: NonSerialized] public bool IsPlayerObject { get; private set; }
        [field: NonSerialized] public bool IsSpawned { get; private set; }

        public void Spawn(bool destroyWithScene = false) => Spawn(0, false);

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) => Spawn(clientId, false);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) => Spawn(clientId, true);

        public void Despawn(bool destroy = true)
        {
            // OnNetworkDespawn is never called on the behaviours of this object, unlike Netcode,
            // which calls it on each NetworkBehaviour when the object despawns.
            IsSpawned = false;
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        private void Spawn(ulong owner, bool playerObject)
        {
            // Spawn works without any server check and ignores destroyWithScene, while Netcode
            // only lets the server spawn and honours that flag.
            NetworkObjectId = ++LastId;
            OwnerClientId = owner;
            IsPlayerObject = playerObject;
            IsSpawned = true;
            SpawnTree(transform);
        }

        private static void SpawnTree(Transform node)
        {
            foreach (NetworkBehaviour behaviour in node.GetComponents<NetworkBehaviour>())
            {
                behaviour.OnNetworkSpawn();
            }

            foreach (Transform child in node)
            {
                SpawnTree(child);
            }
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton?.IsServer == true;
        public bool IsHost => NetworkManager.Singleton?.IsHost == true;
        public bool IsClient => NetworkManager.Singleton?.IsClient == true;
        public bool IsSpawned => NetworkObject?.IsSpawned == true;
        public bool IsOwner => IsSpawned && OwnerClientId == (NetworkManager.Singleton?.LocalClientId ?? 0);
        public bool IsLocalPlayer => IsOwner && NetworkObject.IsPlayerObject;
        public ulong OwnerClientId => NetworkObject?.OwnerClientId ?? 0;

        // On this object or the nearest ancestor.
        public NetworkObject NetworkObject => InParents<NetworkObject>();

        public virtual void OnNetworkSpawn()
        {
        }
    }

    public enum NetworkVariableReadPermission
    {
        Everyone,
        Owner
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    // Permissions are accepted but not enforced: every caller runs on the host.
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;
        private T _value;

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            _value = value;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                T previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    // Markers only: an RPC runs in place.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkRigidbody2D : NetworkBehaviour
    {
    }
}

namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        private readonly string _value;

        private FixedString64Bytes(string value)
        {
            // Any string length is kept, whereas Unity.Collections' FixedString64Bytes holds at
            // most 61 bytes of UTF-8 text.
            _value = value;
        }

        public string Value => _value ?? "";

        public static implicit operator FixedString64Bytes(string value) => new FixedString64Bytes(value);
        public static bool operator ==(FixedString64Bytes a, FixedString64Bytes b) => a.Value == b.Value;
        public static bool operator !=(FixedString64Bytes a, FixedString64Bytes b) => !(a == b);

        public override bool Equals(object other) => other is FixedString64Bytes s && this == s;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value;
    }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        // The component of a GameObject, or of a Component's object.
        public static T GetComponent<T>(this UnityEngine.Object uo) =>
            uo is GameObject gameObject ? gameObject.GetComponent<T>() : ((Component)uo).GetComponent<T>();
    }
}
