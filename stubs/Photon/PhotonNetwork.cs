// Stand-in for Photon PUN (classic API) and its cloud, in process and with no network. The cloud's
// answers reach every active script as callbacks on a later frame; RPCs that leave this client are
// written to standard output. The other player (RemotePlayer) and a dropped connection are driven
// by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others }

public enum ClientState { Uninitialized, PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public class PhotonPlayer
{
	public int ID;
	public string NickName = "";
	public PhotonPlayer(int id) { ID = id; }
	public override string ToString() => "#" + ID.ToString("00") + " '" + NickName + "'";
}

public class Room
{
	public string Name;
	public byte MaxPlayers;
	public bool IsOpen = true;
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	public int PlayerCount => players.Count;
	public override string ToString() => "'" + Name + "'[" + PlayerCount + "/" + MaxPlayers + "]";
}

public class RoomOptions
{
	public byte MaxPlayers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonStream
{
	readonly List<object> data;
	int next;
	public bool isWriting { get; }
	public bool isReading => !isWriting;
	public PhotonStream(bool write, params object[] values) { isWriting = write; data = new List<object>(values); }
	public void SendNext(object value) => data.Add(value);
	public object ReceiveNext() => data[next++];
}

public struct PhotonMessageInfo
{
	public double timestamp;
}

public class NetworkingPeer
{
	public int LastSendAckTime { get; internal set; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	/// <summary>The owner's player ID; 0 for a view no player owns, which is the master client's.</summary>
	internal int ownerId;
	internal Vector3? remotePosition;
	internal Quaternion remoteRotation = Quaternion.identity;

	void Awake()
	{
		ownerId = PhotonNetwork.instantiatingOwner;
	}

	public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

	/// <summary>To All it runs here and is sent; to Others it is only sent.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		Console.WriteLine(string.Join(" ", new[] { "sent RPC " + methodName + " to " + target }.Concat(parameters.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}", p)))));
		if (target == PhotonTargets.All) Execute(methodName, parameters);
	}

	/// <summary>Runs a [PunRPC] method of this view's scripts, converting the arguments to its parameters.</summary>
	internal void Execute(string methodName, object[] parameters)
	{
		foreach (UnityEngine.MonoBehaviour m in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToArray())
		{
			var method = Engine.FindMethod(m.GetType(), methodName);
			if (method == null || !method.IsDefined(typeof(PunRPC), false)) continue;
			var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
			object[] args = new object[types.Length];
			for (int i = 0; i < types.Length; i++)
				args[i] = types[i] == typeof(PhotonMessageInfo) ? new PhotonMessageInfo { timestamp = PhotonNetwork.time }
					: types[i].IsInstanceOfType(parameters[i]) ? parameters[i]
					: Convert.ChangeType(parameters[i], types[i], CultureInfo.InvariantCulture);
			Engine.Invoke(m, method, args);
		}
	}
}

public static class PhotonNetwork
{
	static ClientState state = ClientState.PeerCreated;
	static readonly List<(Action apply, string callback, object[] args)> answers = new List<(Action, string, object[])>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static float serializeClock;
	static int nextRoom;
	internal static bool acksStopped;
	internal static int instantiatingOwner;
	internal static PhotonPlayer remote;
	internal static Room remoteRoom;

	public static bool automaticallySyncScene;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1);
	public static Room room { get; private set; }
	public static bool connected { get; private set; }
	public static ClientState connectionStateDetailed => state;
	public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();
	public static double time => Time.realtimeSinceStartup;
	public static bool isMasterClient => room != null && room.master == player;
	public static PhotonPlayer[] playerList => room?.players.ToArray() ?? new PhotonPlayer[0];

	static PhotonNetwork()
	{
		Engine.FrameStarted += DeliverAnswers;
		Engine.UpdateDone += Serialize;
		Engine.Resetting += Reset;
	}

	static void Reset()
	{
		state = ClientState.PeerCreated;
		answers.Clear();
		instantiated.Clear();
		room = remoteRoom = null;
		remote = null;
		connected = acksStopped = false;
		player = new PhotonPlayer(-1);
		networkingPeer.LastSendAckTime = 0;
		serializeClock = 0;
		nextRoom = 0;
	}

	/// <summary>Queues an answer of the cloud: applied, then sent to every active script, next frame.</summary>
	internal static void Answer(Action apply, string callback, params object[] args) => answers.Add((apply, callback, args));

	static void DeliverAnswers()
	{
		if (connected && !acksStopped) networkingPeer.LastSendAckTime = (int)(Time.realtimeSinceStartup * 1000);
		var due = answers.ToArray();
		answers.Clear();
		foreach (var (apply, callback, args) in due)
		{
			apply?.Invoke();
			foreach (UnityEngine.MonoBehaviour m in Engine.ActiveScripts())
				if (!m.destroyed && m.gameObject.activeInHierarchy) Engine.Call(m, callback, args);
		}
	}

	/// <summary>Views that are mine are written at sendRateOnSerialize; the other player's are read.</summary>
	static void Serialize()
	{
		serializeClock += Time.unscaledDeltaTime;
		if (room == null || serializeClock < 1f / sendRateOnSerialize - 1e-4f) return;
		serializeClock = 0;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			PhotonStream stream;
			if (view.isMine) stream = new PhotonStream(true);
			else if (remote != null && view.ownerId == remote.ID && view.remotePosition.HasValue) stream = new PhotonStream(false, view.remotePosition.Value, view.remoteRotation);
			else continue;
			PhotonMessageInfo info = new PhotonMessageInfo { timestamp = time };
			Engine.SendMessage(view.gameObject, "OnPhotonSerializeView", stream, info);
		}
	}

	public static bool ConnectUsingSettings(string gameVersion) => Connect();
	public static bool Reconnect() => Connect();

	static bool Connect()
	{
		state = ClientState.ConnectingToMasterserver;
		acksStopped = false;
		// The peer acknowledges the handshake as the connection is made.
		Answer(() => { connected = true; state = ClientState.JoinedLobby; networkingPeer.LastSendAckTime = (int)(Time.realtimeSinceStartup * 1000); }, "OnJoinedLobby");
		return true;
	}

	public static void Disconnect()
	{
		// Leaving the room this way also cleans up what was instantiated in it.
		if (room != null) DestroyAll();
		room = null;
		connected = false;
		state = ClientState.PeerCreated;
		player.ID = -1;
		Answer(null, "OnDisconnectedFromPhoton");
	}

	public static bool JoinRandomRoom()
	{
		state = ClientState.Joining;
		if (remoteRoom != null && remoteRoom.IsOpen && remoteRoom.PlayerCount < remoteRoom.MaxPlayers)
		{
			Room joined = remoteRoom;
			remoteRoom = null;
			Answer(() => { player.ID = 2; joined.players.Add(player); EnterRoom(joined); }, "OnJoinedRoom");
		}
		else
			Answer(() => state = ClientState.JoinedLobby, "OnPhotonRandomJoinFailed");
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		state = ClientState.Joining;
		Room created = new Room { Name = roomName ?? "room" + ++nextRoom, MaxPlayers = roomOptions.MaxPlayers };
		Answer(() => { player.ID = 1; created.players.Add(player); created.master = player; EnterRoom(created); }, "OnJoinedRoom");
		return true;
	}

	static void EnterRoom(Room r)
	{
		room = r;
		state = ClientState.Joined;
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		// Only a joined client can leave; what was instantiated in the room goes with it.
		if (state != ClientState.Joined) return false;
		DestroyAll();
		room = null;
		remote = null;
		state = ClientState.Leaving;
		player.ID = -1;
		Answer(() => state = ClientState.JoinedLobby, "OnLeftRoom");
		Answer(null, "OnJoinedLobby");
		return true;
	}

	public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

	/// <summary>Instantiates a prefab from Resources whose views belong to this client.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) => InstantiateFor(player.ID, prefabName, position, rotation);

	internal static GameObject InstantiateFor(int owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) throw new ArgumentException("No prefab '" + prefabName + "' in Resources");
		instantiatingOwner = owner;
		try
		{
			GameObject g = UnityEngine.Object.Instantiate(prefab, position, rotation);
			instantiated.Add(g);
			return g;
		}
		finally { instantiatingOwner = 0; }
	}

	public static void DestroyPlayerObjects(int playerId)
	{
		foreach (GameObject g in instantiated.Where(g => g && g.GetComponentsInChildren<PhotonView>(true).Any(v => v.ownerId == playerId)).ToArray())
		{
			instantiated.Remove(g);
			UnityEngine.Object.Destroy(g);
		}
	}

	public static void DestroyAll()
	{
		foreach (GameObject g in instantiated.Where(g => g)) UnityEngine.Object.Destroy(g);
		instantiated.Clear();
	}

	internal static IEnumerable<PhotonView> Views() => instantiated.Where(g => g).SelectMany(g => g.GetComponentsInChildren<PhotonView>(true));
}

/// <summary>Host: the other player, as the cloud would show them to this client.</summary>
public static class RemotePlayer
{
	/// <summary>Their open two-player room waits for a random join.</summary>
	public static void OpenRoom()
	{
		PhotonPlayer them = new PhotonPlayer(1);
		Room r = new Room { Name = "remote", MaxPlayers = 2, master = them };
		r.players.Add(them);
		PhotonNetwork.remote = them;
		PhotonNetwork.remoteRoom = r;
	}

	/// <summary>They join this client's room, if it is open and has space.</summary>
	public static void Join()
	{
		Room r = PhotonNetwork.room;
		if (r == null || !r.IsOpen || r.PlayerCount >= r.MaxPlayers) return;
		PhotonPlayer them = new PhotonPlayer(r.players.Max(p => p.ID) + 1);
		PhotonNetwork.remote = them;
		PhotonNetwork.Answer(() => r.players.Add(them), "OnPhotonPlayerConnected", them);
	}

	/// <summary>They leave the room; this client becomes the master.</summary>
	public static void Leave()
	{
		Room r = PhotonNetwork.room;
		PhotonPlayer them = PhotonNetwork.remote;
		if (r == null || them == null || !r.players.Contains(them)) return;
		PhotonNetwork.Answer(() =>
		{
			r.players.Remove(them);
			if (r.master == them) r.master = PhotonNetwork.player;
		}, "OnPhotonPlayerDisconnected", them);
	}

	/// <summary>Their view of that name: one of theirs first, else a view no player owns.</summary>
	static PhotonView Find(string name)
	{
		int id = PhotonNetwork.remote?.ID ?? -2;
		bool Named(PhotonView v) => v.gameObject.name == name || v.transform.root.name == name || v.transform.root.name == name + "(Clone)";
		return PhotonNetwork.Views().Where(v => v.ownerId == id).FirstOrDefault(Named)
			?? UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.ownerId == 0).FirstOrDefault(Named);
	}

	/// <summary>Their RPC on their view arrives here.</summary>
	public static void RPC(string objectName, string method, params object[] args)
	{
		PhotonView view = Find(objectName) ?? throw new ArgumentException("No view of the other player named " + objectName);
		view.Execute(method, args);
	}

	/// <summary>Their serialized pose; the first one of a Resources prefab instantiates it as theirs.</summary>
	public static void Move(string objectName, Vector3 position, float yaw)
	{
		PhotonView view = Find(objectName);
		if (view == null && PhotonNetwork.remote != null && Resources.Load(objectName) is GameObject)
			view = PhotonNetwork.InstantiateFor(PhotonNetwork.remote.ID, objectName, position, Quaternion.Euler(0, yaw, 0)).GetComponentInChildren<PhotonView>();
		if (view == null) throw new ArgumentException("No view of the other player named " + objectName);
		view.remotePosition = position;
		view.remoteRotation = Quaternion.Euler(0, yaw, 0);
	}

	/// <summary>Acks stop coming, as when the connection drops.</summary>
	public static void DropConnection() => PhotonNetwork.acksStopped = true;
}
