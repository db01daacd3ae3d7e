// Stand-in for PUN classic's PhotonView: a networked object's id and owner, RPCs to [PunRPC] methods on its
// object, and the observed scripts' OnPhotonSerializeView.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    // scene views have fixed small ids; networked objects get theirs from the server
    public int viewID;
    public List<Component> ObservedComponents = new List<Component>();
    internal int ownerId;

    public PhotonPlayer owner => PhotonNetwork.Player(ownerId);

    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

    void Awake()
    {
        if (viewID != 0)
        {
            PhotonNetwork.views[viewID] = this;
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient)
        {
            Execute(methodName, parameters);
            return;
        }
        PhotonNetwork.Call("rpc", (int)target, viewID, methodName, Wire.Out(parameters));
        if (target == PhotonTargets.All)
        {
            Execute(methodName, parameters);
        }
    }

    /// <summary>
    /// Nothing is logged here when no script has the method marked [PunRPC], whereas PUN logs an
    /// error.
    /// </summary>
    internal void Execute(string methodName, object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour script in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
        {
            MethodInfo m = Runtime.Method(script.GetType(), methodName);
            if (m != null && m.GetCustomAttribute<PunRPC>() != null)
            {
                Runtime.Call(script, methodName, parameters);
            }
        }
    }

    internal List<object> Serialize()
    {
        var data = new List<object>();
        foreach (Component c in ObservedComponents)
        {
            // Each script gets an empty PhotonMessageInfo, without the sender and timestamp that
            // PUN fills in.
            Runtime.Call(c, "OnPhotonSerializeView", new PhotonStream(true, data), new PhotonMessageInfo());
        }
        return data;
    }

    internal void Deserialize(object[] data)
    {
        var stream = new PhotonStream(false, data.Select(Wire.In).ToList());
        foreach (Component c in ObservedComponents)
        {
            Runtime.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
        }
    }

    internal override void Cloned(Dictionary<Object, Object> map)
    {
        base.Cloned(map);
        ObservedComponents = ObservedComponents.Select(c => (Component)map[c]).ToList();
    }
}
