// Stand-in for the Photon cloud server: the lobby, rooms with their options, properties and actors, the master
// client, events between the players of a room, cached instantiations for late and returning players, and
// players that drop and stay inactive for the room's PlayerTtl, so that they can rejoin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cloud
{
    public class PhotonServer
    {
        class Actor
        {
            public int Nr, Conn;
            public string Nick;
            public Dictionary<object, object> Props;
            public bool Inactive;
            public double DropTime;
        }

        class Room
        {
            public string Name;
            public bool Visible;
            public int Max, PlayerTtl, EmptyTtl, Master, LastActor, LastView = 1000;
            public double EmptySince = -1;
            public Dictionary<object, object> Props = new Dictionary<object, object>();
            public List<Actor> Actors = new List<Actor>();
            // prefab, view id, owner actor (0 for a scene object), position, rotation
            public List<object[]> Cached = new List<object[]>();
        }

        readonly Services cloud;
        readonly List<Room> rooms = new List<Room>();
        readonly Dictionary<int, Action<string, object[]>> inboxes = new Dictionary<int, Action<string, object[]>>();
        readonly Dictionary<int, (Room room, Actor actor)> seats = new Dictionary<int, (Room, Actor)>();
        int lastConn, lastRoom;

        internal PhotonServer(Services cloud)
        {
            this.cloud = cloud;
        }

        public int Connect(Action<string, object[]> inbox)
        {
            inboxes[++lastConn] = inbox;
            return lastConn;
        }

        // the connection ends: a player in a room stays there inactive
        public void Disconnect(int conn)
        {
            if (seats.TryGetValue(conn, out var seat))
            {
                seat.actor.Inactive = true;
                seat.actor.DropTime = cloud.Clock;
                Left(seat.room, seat.actor, true);
            }
            seats.Remove(conn);
            inboxes.Remove(conn);
        }

        public object Call(int conn, string op, params object[] a)
        {
            if (!inboxes.TryGetValue(conn, out var inbox))
            {
                return null;
            }
            seats.TryGetValue(conn, out var seat);
            Room room = seat.room;
            Actor me = seat.actor;
            switch (op)
            {
                case "lobby":
                    inbox("roomlist", new object[0]);
                    break;
                case "random":
                    room = rooms.FirstOrDefault(r => r.Visible && r.Actors.Count < r.Max && r.Actors.Any(x => !x.Inactive));
                    if (room == null)
                    {
                        inbox("randomfailed", new object[0]);
                    }
                    else
                    {
                        Join(conn, room, a[0], a[1]);
                    }
                    break;
                case "create":
                case "joinorcreate":
                    // name, visible, max players, player ttl, empty room ttl, player properties, nickname
                    room = rooms.FirstOrDefault(r => r.Name == (string)a[0]);
                    if (room == null)
                    {
                        room = new Room { Name = (string)a[0] ?? "room " + ++lastRoom, Visible = (bool)a[1], Max = (int)a[2], PlayerTtl = (int)a[3], EmptyTtl = (int)a[4] };
                        rooms.Add(room);
                    }
                    else if (op == "create" || room.Actors.Count >= room.Max)
                    {
                        inbox("joinfailed", new object[0]);
                        break;
                    }
                    Join(conn, room, a[5], a[6]);
                    break;
                case "rejoin":
                    room = rooms.FirstOrDefault(r => r.Name == (string)a[0]);
                    me = room?.Actors.FirstOrDefault(x => x.Nr == (int)a[1] && x.Inactive);
                    if (me == null)
                    {
                        inbox("joinfailed", new object[0]);
                        break;
                    }
                    Seat(conn, room, me);
                    break;
                case "leave":
                    seats.Remove(conn);
                    room.Actors.Remove(me);
                    Left(room, me, false);
                    break;
                case "roomprops":
                    Merge(room.Props, a[0]);
                    Others(room, me, op, a);
                    break;
                case "playerprops":
                    // actor, properties
                    Actor target = room.Actors.FirstOrDefault(x => x.Nr == (int)a[0]);
                    if (target != null)
                    {
                        Merge(target.Props, a[1]);
                    }
                    Others(room, me, op, a);
                    break;
                case "nick":
                    me.Nick = (string)a[0];
                    Others(room, me, op, me.Nr, me.Nick);
                    break;
                case "rpc":
                    // target (0 all, 1 others, 2 master client), view id, method, arguments
                    Send(room.Actors.Where(x => x != me && ((int)a[0] != 2 || x.Nr == room.Master)), op, a[1], a[2], a[3]);
                    break;
                case "inst":
                    // prefab, scene object, position, rotation
                    object[] entry = { a[0], ++room.LastView, (bool)a[1] ? 0 : me.Nr, a[2], a[3] };
                    room.Cached.Add(entry);
                    Others(room, me, op, entry);
                    return room.LastView;
                case "destroy":
                    room.Cached.RemoveAll(e => (int)e[1] == (int)a[0]);
                    Others(room, me, op, a);
                    break;
                case "destroyall":
                    room.Cached.Clear();
                    Others(room, me, op, a);
                    break;
                case "ser":
                    Others(room, me, op, a);
                    break;
            }
            return null;
        }

        // drops inactive players past PlayerTtl and rooms empty past EmptyRoomTtl
        internal void Tick()
        {
            foreach (Room room in rooms.ToList())
            {
                foreach (Actor x in room.Actors.Where(x => x.Inactive && cloud.Clock - x.DropTime > room.PlayerTtl).ToList())
                {
                    room.Actors.Remove(x);
                    Left(room, x, false);
                }
                if (room.Actors.Any(x => !x.Inactive))
                {
                    room.EmptySince = -1;
                }
                else if (room.EmptySince < 0)
                {
                    room.EmptySince = cloud.Clock;
                }
                else if (cloud.Clock - room.EmptySince > room.EmptyTtl && room.Actors.Count == 0)
                {
                    rooms.Remove(room);
                }
            }
        }

        void Join(int conn, Room room, object props, object nick)
        {
            var me = new Actor { Nr = ++room.LastActor, Nick = (string)nick, Props = Copy(props) };
            room.Actors.Add(me);
            Seat(conn, room, me);
        }

        // a new or returning player takes their seat: the others see them enter
        void Seat(int conn, Room room, Actor me)
        {
            me.Conn = conn;
            me.Inactive = false;
            seats[conn] = (room, me);
            Others(room, me, "enter", Player(me));
            if (room.Master == 0)
            {
                room.Master = me.Nr;
            }
            Send(new[] { me }, "joined", room.Name, me.Nr, room.Visible, Copy(room.Props), room.Actors.Select(Player).ToArray(), room.Master, room.Cached.ToArray());
        }

        void Left(Room room, Actor who, bool inactive)
        {
            if (!inactive)
            {
                room.Cached.RemoveAll(e => (int)e[2] == who.Nr);
            }
            Others(room, who, "leave", who.Nr, inactive);
            if (room.Master == who.Nr)
            {
                room.Master = room.Actors.Where(x => !x.Inactive).Select(x => x.Nr).DefaultIfEmpty(0).Min();
                if (room.Master != 0)
                {
                    Others(room, null, "master", room.Master);
                }
            }
        }

        object[] Player(Actor x)
        {
            return new object[] { x.Nr, x.Nick, Copy(x.Props), x.Inactive };
        }

        void Others(Room room, Actor except, string kind, params object[] args) => Send(room.Actors.Where(x => x != except), kind, args);

        // to the active players among them
        void Send(IEnumerable<Actor> to, string kind, params object[] args)
        {
            foreach (Actor x in to.Where(x => !x.Inactive))
            {
                if (inboxes.TryGetValue(x.Conn, out var inbox))
                {
                    inbox(kind, args);
                }
            }
        }

        static Dictionary<object, object> Copy(object props)
        {
            return new Dictionary<object, object>((Dictionary<object, object>)props);
        }

        // null removes a key
        public static void Merge(Dictionary<object, object> into, object changes)
        {
            foreach (var pair in ((Dictionary<object, object>)changes).ToList())
            {
                if (pair.Value == null)
                {
                    into.Remove(pair.Key);
                }
                else
                {
                    into[pair.Key] = pair.Value;
                }
            }
        }
    }
}
