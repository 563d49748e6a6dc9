// Stand-in for the Game Center multiplayer plug-in's binding. It pairs two game processes on this
// machine over loopback TCP: from the first time a game touches the binding (hooking its events) it
// listens on 127.0.0.1:25600, or 25601 when another game has that port. The matchmaker invites the
// game on the other port, trying every half second until it answers; the invited game raises
// invitationReceived and accepts by opening the matchmaker in turn, and both then raise
// playerConnected and matchFound. Events and peer messages are delivered on the main thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>An achievement as the plug-in reports it; the game only names the type.</summary>
public class GameCenterAchievement
{
}

public static class GameCenterMultiplayerBinding
{
	const int BASE_PORT = 25600;
	/// <summary>The port this game listens on; 0 when both are taken.</summary>
	static int port;
	static Timer search;
	/// <summary>Our invitation, sent and not answered yet.</summary>
	static Link outgoing;
	/// <summary>The other game's invitation, not accepted yet, and the id of its sender.</summary>
	static Link invitation;
	static string inviterId;
	static Link match;
	static string peerId;

	/// <summary>A match has formed; the value is the number of players still expected (none).</summary>
	public static event Action<int> matchFound;
	/// <summary>A player, by id, has joined the match.</summary>
	public static event Action<string> playerConnected;
	/// <summary>A player, by id, has left the match.</summary>
	public static event Action<string> playerDisconnected;
	/// <summary>The other game has invited this one.</summary>
	public static event Action invitationReceived;

	static GameCenterMultiplayerBinding()
	{
		for (int p = BASE_PORT; p <= BASE_PORT + 1 && port == 0; p++)
		{
			var l = new TcpListener(IPAddress.Loopback, p);
			try
			{
				l.Start();
			}
			catch (SocketException)
			{
				continue;
			}
			port = p;
			Link.AcceptAll(l, link => link.Start(f => Receive(link, f), lost => Ended(link)));
		}
		Debug.Log(port == 0 ? "GameCenter: ports 25600 and 25601 are taken, no matches" : "GameCenter: listening on port " + port);
	}

	static int OtherPort { get { return port == BASE_PORT ? BASE_PORT + 1 : BASE_PORT; } }

	/// <summary>Accepts the pending invitation, or else invites the other game until it answers.</summary>
	public static void showMatchmakerWithMinMaxPlayers(int minPlayers, int maxPlayers)
	{
		if (invitation != null)
		{
			Link link = invitation;
			string id = inviterId;
			invitation = null;
			Open(link, id);
			// The events come next frame, and before anything the inviting game answers.
			Engine.Post(() => Raise(link, id));
			link.Send("ACCEPT", Social.localUser.id, Social.localUser.userName);
		}
		else if (search == null && match == null && port != 0)
		{
			Debug.Log("GameCenter: looking for a player");
			// Looking for the other game counts as a connection too: frames keep to the clock.
			Interlocked.Increment(ref Engine.RealTimeUsers);
			search = new Timer(delegate { Engine.Post(Invite); }, null, 0, 500);
		}
	}

	static void Invite()
	{
		if (search == null || outgoing != null) return;
		var client = new TcpClient();
		try
		{
			client.Connect(IPAddress.Loopback, OtherPort);
		}
		catch (SocketException)
		{
			client.Close();
			return;
		}
		Link link = outgoing = new Link(client);
		link.Start(f => Receive(link, f), lost => Ended(link));
		link.Send("INVITE", Social.localUser.id, Social.localUser.userName);
		Debug.Log("GameCenter: invitation sent");
	}

	/// <summary>Delivered as GameObject.Find(gameObjectName).SendMessage(method, param) on the other game.</summary>
	public static void sendMessageToAllPeers(string gameObjectName, string method, string param, bool reliably)
	{
		if (match != null) match.Send("MSG", gameObjectName, method, param ?? "");
	}

	/// <summary>Leaves the match, stops looking and drops an invitation; only the other game hears of it.</summary>
	public static void disconnectFromMatch()
	{
		StopSearch();
		if (invitation != null) invitation.Close();
		invitation = null;
		if (match != null)
		{
			match.Close();
			Debug.Log("GameCenter: left the match");
		}
		match = null;
	}

	static void Receive(Link link, string[] f)
	{
		if (f[0] == "INVITE" && f.Length >= 3)
		{
			// Invited while inviting: the invitation from the game on the lower port stands.
			if (match != null || invitation != null || (search != null && port < OtherPort))
			{
				link.Close();
				return;
			}
			StopSearch();
			invitation = link;
			inviterId = f[1];
			Debug.Log("GameCenter: invitation from " + f[2]);
			if (invitationReceived != null) invitationReceived();
		}
		else if (f[0] == "ACCEPT" && f.Length >= 3 && link == outgoing)
		{
			outgoing = null;
			Debug.Log("GameCenter: " + f[2] + " accepted the invitation");
			Open(link, f[1]);
			Raise(link, f[1]);
		}
		else if (f[0] == "MSG" && f.Length >= 4 && link == match)
		{
			GameObject go = GameObject.Find(f[1]);
			if (go != null) go.SendMessage(f[2], f[3]);
		}
	}

	static void Open(Link link, string id)
	{
		StopSearch();
		match = link;
		peerId = id;
		Debug.Log("GameCenter: match with " + id);
	}

	static void Raise(Link link, string id)
	{
		if (match != link) return;
		if (playerConnected != null) playerConnected(id);
		if (matchFound != null) matchFound(0);
	}

	static void StopSearch()
	{
		if (search != null)
		{
			search.Dispose();
			Interlocked.Decrement(ref Engine.RealTimeUsers);
		}
		search = null;
		if (outgoing != null) outgoing.Close();
		outgoing = null;
	}

	/// <summary>The other game closed a connection: a dropped match raises playerDisconnected.</summary>
	static void Ended(Link link)
	{
		if (link == outgoing) outgoing = null;
		if (link == invitation) invitation = null;
		if (link != match) return;
		match = null;
		Debug.Log("GameCenter: " + peerId + " left the match");
		if (playerDisconnected != null) playerDisconnected(peerId);
	}
}
