// Stand-in for PUN classic's PhotonNetwork: the client side of the cloud's Photon server stand-in. Calls go to the
// server at once; what the server sends waits in an inbox that the host's frame drains, and callbacks reach every
// active script by name, as in PUN.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Stubs;
using UnityEngine;

public static class PhotonNetwork
{
    // the prefabs that Instantiate can make, by name (the host fills it)
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    internal static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly List<(string kind, object[] args)> inbox = new List<(string, object[])>();
    static readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    static int conn;
    static string lastRoom;
    static float lastSerialize;

    public static PhotonPlayer player { get; } = new PhotonPlayer(0, "", new Hashtable());

    public static Room room { get; private set; }

    public static bool insideLobby { get; private set; }

    public static bool isMasterClient => room != null && room.MasterClientId == player.ID;

    public static int ServerTimestamp => (int)Phone.Cloud.Clock;

    public static PhotonPlayer[] playerList => players.Values.OrderBy(p => p.ID).ToArray();

    internal static PhotonPlayer Player(int id) => players.GetValueOrDefault(id);

    internal static object Call(string op, params object[] args) => conn == 0 ? null : Phone.Cloud.Photon.Call(conn, op, args);

    static bool Connect()
    {
        if (!Phone.Online)
        {
            inbox.Add(("failed", null));
            return false;
        }
        conn = Phone.Cloud.Photon.Connect((kind, args) => inbox.Add((kind, args)));
        return true;
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (!Connect())
        {
            return false;
        }
        Call("lobby");
        return true;
    }

    /// <summary>
    /// This returns true even with no connection, when Call sends nothing, whereas PUN returns
    /// false when it cannot send the operation.
    /// </summary>
    public static bool JoinRandomRoom()
    {
        Call("random", player.CustomProperties.Out(), player.NickName);
        return true;
    }

    /// <summary>
    /// The lobby argument is ignored here, whereas PUN creates the room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Join("create", roomName, roomOptions);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Join("joinorcreate", roomName, roomOptions);
    }

    static bool Join(string op, string roomName, RoomOptions o)
    {
        Call(op, roomName, o.IsVisible, (int)o.MaxPlayers, o.PlayerTtl, o.EmptyRoomTtl, player.CustomProperties.Out(), player.NickName);
        return true;
    }

    // back to the lobby, as PUN does after leaving
    public static bool LeaveRoom()
    {
        // Leaving broadcasts no OnLeftRoom here, unlike PUN.
        Call("leave");
        Cleanup();
        Call("lobby");
        return true;
    }

    public static void Disconnect()
    {
        Lose(false);
        inbox.Add(("disconnected", null));
    }

    public static bool ReconnectAndRejoin()
    {
        if (lastRoom == null || !Connect())
        {
            return false;
        }
        Call("rejoin", lastRoom, player.ID);
        return true;
    }

    // the connection drops; with lost, the phone's network went down under it
    internal static void Lose(bool lost)
    {
        if (conn == 0)
        {
            return;
        }
        lastRoom = room?.Name;
        Phone.Cloud.Photon.Disconnect(conn);
        conn = 0;
        Cleanup();
        if (lost)
        {
            inbox.Add(("lost", null));
        }
    }

    /// <summary>
    /// The interest group is ignored here.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Spawn(prefabName, false, position, rotation);
    }

    /// <summary>
    /// The data argument is dropped here, whereas PUN gives it to the new object's PhotonView as
    /// instantiation data.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return Spawn(prefabName, true, position, rotation);
    }

    // the server gives the view id; a scene object has no owner
    static GameObject Spawn(string prefabName, bool scene, Vector3 position, Quaternion rotation)
    {
        return Spawn(prefabName, (int)Call("inst", prefabName, scene, Wire.Out(position), Wire.Out(rotation)), scene ? 0 : player.ID, position, rotation);
    }

    /// <summary>
    /// This stub makes no ownership check, whereas PUN refuses, with an error, to destroy an object
    /// this client may not destroy.
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        PhotonView view = targetGo.GetComponent<PhotonView>();
        Call("destroy", view.viewID);
        Remove(view.viewID);
    }

    /// <summary>
    /// Any client may call this here, whereas PUN allows it only for the master client.
    /// </summary>
    public static void DestroyAll()
    {
        Call("destroyall");
        Cleanup(false);
    }

    static GameObject Spawn(string prefabName, int viewId, int ownerId, Vector3 position, Quaternion rotation)
    {
        GameObject go = Object.Instantiate(PrefabCache[prefabName]);
        go.transform.position = position;
        go.transform.rotation = rotation;
        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = viewId;
        view.ownerId = ownerId;
        views[viewId] = view;
        return go;
    }

    static void Remove(int viewId)
    {
        if (views.Remove(viewId, out PhotonView view) && view)
        {
            Object.Destroy(view.gameObject);
        }
    }

    // the networked objects go; leaving the room, the room and its players too
    static void Cleanup(bool leave = true)
    {
        foreach (int id in views.Keys.Where(id => id >= 1000).ToList())
        {
            Remove(id);
        }
        if (leave)
        {
            room = null;
            players.Clear();
            insideLobby = false;
        }
    }

    // the host's frame: what the server sent, then the owned views' state every 100 ms
    public static void Service()
    {
        if (conn != 0 && !Phone.Online)
        {
            Lose(true);
        }
        List<(string kind, object[] args)> received = inbox.ToList();
        inbox.Clear();
        foreach (var (kind, args) in received)
        {
            Runtime.Run(() => Handle(kind, args));
        }
        if (room != null && Time.time - lastSerialize >= 0.1f - 1e-4f)
        {
            lastSerialize = Time.time;
            foreach (PhotonView view in views.Values.Where(v => v.viewID >= 1000 && v.isMine && v.ObservedComponents.Count > 0).ToList())
            {
                Call("ser", view.viewID, view.Serialize().Select(Wire.Out).ToArray());
            }
        }
    }

    static void Handle(string kind, object[] a)
    {
        switch (kind)
        {
            case "failed":
                Runtime.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                break;
            case "lost":
                Runtime.Broadcast("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
                Runtime.Broadcast("OnDisconnectedFromPhoton");
                break;
            case "disconnected":
                Runtime.Broadcast("OnDisconnectedFromPhoton");
                break;
            case "roomlist":
                // Entering the lobby broadcasts no OnJoinedLobby here, unlike PUN.
                insideLobby = true;
                Runtime.Broadcast("OnReceivedRoomListUpdate");
                break;
            case "joinfailed":
                Runtime.Broadcast("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
                break;
            case "randomfailed":
                Runtime.Broadcast("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
                break;
            case "joined":
                // name, own actor, visible, properties, players, master, cached instantiations
                insideLobby = false;
                player.ID = (int)a[1];
                room = new Room((string)a[0], (bool)a[2], new Hashtable((Dictionary<object, object>)a[3])) { MasterClientId = (int)a[5] };
                players.Clear();
                foreach (object[] p in (object[])a[4])
                {
                    Enter(p);
                }
                foreach (object[] entry in (object[])a[6])
                {
                    Handle("inst", entry);
                }
                Runtime.Broadcast("OnJoinedRoom");
                break;
            case "enter":
                // A newcomer brings no OnPhotonPlayerConnected broadcast here, unlike PUN.
                Enter(a);
                break;
            case "leave":
                // actor, inactive
                PhotonPlayer gone = Player((int)a[0]);
                if (gone == null)
                {
                    break;
                }
                gone.IsInactive = (bool)a[1];
                if (!gone.IsInactive)
                {
                    players.Remove(gone.ID);
                    foreach (PhotonView v in views.Values.Where(v => v.ownerId == gone.ID).ToList())
                    {
                        Remove(v.viewID);
                    }
                }
                Runtime.Broadcast("OnPhotonPlayerDisconnected", gone);
                break;
            case "master":
                // A master change broadcasts no OnMasterClientSwitched here, unlike PUN.
                room.MasterClientId = (int)a[0];
                break;
            case "roomprops":
                var changed = new Hashtable((Dictionary<object, object>)a[0]);
                room.CustomProperties.Set(changed);
                Runtime.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed);
                break;
            case "playerprops":
                // No OnPhotonPlayerPropertiesChanged callback follows here, unlike PUN.
                Player((int)a[0])?.CustomProperties.Set(new Hashtable((Dictionary<object, object>)a[1]));
                break;
            case "nick":
                Player((int)a[0])?.SetNick((string)a[1]);
                break;
            case "rpc":
                views.GetValueOrDefault((int)a[0])?.Execute((string)a[1], (object[])Wire.In(a[2]));
                break;
            case "inst":
                // prefab, view id, owner, position, rotation
                Spawn((string)a[0], (int)a[1], (int)a[2], (Vector3)Wire.In(a[3]), (Quaternion)Wire.In(a[4]));
                break;
            case "destroy":
                Remove((int)a[0]);
                break;
            case "destroyall":
                Cleanup(false);
                break;
            case "ser":
                views.GetValueOrDefault((int)a[0])?.Deserialize((object[])a[1]);
                break;
        }
    }

    // a player of the room: actor, nickname, properties, inactive
    static void Enter(object[] p)
    {
        int id = (int)p[0];
        PhotonPlayer known = id == player.ID ? player : new PhotonPlayer(id, (string)p[1], new Hashtable((Dictionary<object, object>)p[2]));
        known.IsInactive = (bool)p[3];
        players[id] = known;
    }
}
