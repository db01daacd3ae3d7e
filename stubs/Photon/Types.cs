// Stand-in for the Photon PUN classic client's types: players, rooms and their options, targets, the
// serialization stream, the properties Hashtable, and the MonoBehaviour bases with PUN's callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    // a missing key reads as null
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        internal Hashtable(Dictionary<object, object> from)
        {
            foreach (var pair in from)
            {
                this[pair.Key] = Wire.In(pair.Value);
            }
        }

        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        // merges the changes and gives them as they cross to the cloud
        internal Dictionary<object, object> Set(Hashtable changes)
        {
            Dictionary<object, object> sent = changes.Out();
            Cloud.PhotonServer.Merge(this, changes);
            return sent;
        }

        internal Dictionary<object, object> Out() => this.ToDictionary(pair => pair.Key, pair => Wire.Out(pair.Value));
    }

    // what crosses to the cloud: enums as their int, Vector3 and Quaternion as float arrays
    internal static class Wire
    {
        internal static object Out(object value)
        {
            switch (value)
            {
                case Enum e:
                    return Convert.ToInt32(e);
                case Vector3 v:
                    return new[] { v.x, v.y, v.z };
                case Quaternion q:
                    return new[] { q.x, q.y, q.z, q.w };
                case object[] list:
                    return list.Select(Out).ToArray();
                default:
                    return value;
            }
        }

        internal static object In(object value)
        {
            switch (value)
            {
                case float[] f when f.Length == 3:
                    return new Vector3(f[0], f[1], f[2]);
                case float[] f when f.Length == 4:
                    return new Quaternion(f[0], f[1], f[2], f[3]);
                case object[] list:
                    return list.Select(In).ToArray();
                default:
                    return value;
            }
        }
    }
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    DisconnectByClientTimeout,
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public bool IsVisible = true;
    public byte MaxPlayers;
    public int PlayerTtl, EmptyRoomTtl;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>
/// This stub's PhotonMessageInfo holds nothing, whereas PUN's carries the sender, the view and the
/// timestamp.
/// </summary>
public class PhotonMessageInfo
{
}

public class PhotonStream
{
    readonly List<object> data;
    int read;

    internal PhotonStream(bool isWriting, List<object> data)
    {
        this.isWriting = isWriting;
        this.data = data;
    }

    public bool isWriting { get; }

    public void SendNext(object obj) => data.Add(obj);

    public object ReceiveNext() => data[read++];
}

public class PhotonPlayer
{
    string nickName = "";

    internal PhotonPlayer(int id, string nickName, Hashtable properties)
    {
        ID = id;
        this.nickName = nickName;
        CustomProperties = properties;
    }

    public int ID { get; internal set; }

    public bool IsInactive { get; internal set; }

    public Hashtable CustomProperties { get; }

    public string NickName
    {
        get => nickName;
        set
        {
            nickName = value;
            if (this == PhotonNetwork.player)
            {
                PhotonNetwork.Call("nick", value);
            }
        }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.Call("playerprops", ID, CustomProperties.Set(propertiesToSet));
    }

    internal void SetNick(string name) => nickName = name;
}

public class Room
{
    internal Room(string name, bool isVisible, Hashtable properties)
    {
        Name = name;
        IsVisible = isVisible;
        CustomProperties = properties;
    }

    public string Name { get; }

    public bool IsVisible { get; }

    public Hashtable CustomProperties { get; }

    internal int MasterClientId;

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.Call("roomprops", CustomProperties.Set(propertiesToSet));
        Runtime.Broadcast("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    // PUN's callbacks, called by name on every active script
    public class PunBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Only these nine callbacks have empty virtual bases here, whereas PUN's PunBehaviour also
        /// has others, such as OnConnectedToMaster, OnJoinedLobby, OnLeftRoom and
        /// OnPhotonPlayerConnected.
        /// </summary>
        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
        }

        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }
    }
}
