// Stand-in for the engine's legacy networking (Network, NetworkView, [RPC] calls) between two game
// processes on this machine: the server listens on 127.0.0.1, the client connects to it, and RPCs
// travel as lines of tab-separated fields over TCP. What a connection receives runs on the main
// thread at the start of the next frame (Engine.Post). The password is kept and never compared.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, All }

	public enum NetworkDisconnection { LostConnection, Disconnected }

	public enum NetworkConnectionError { NoError, ConnectionFailed, TooManyConnectedPlayers, IncorrectParameters, CreateSocketOrThreadFailure }

	public struct NetworkPlayer
	{
		public string ipAddress;
	}

	public static class Network
	{
		public static string incomingPassword = "";
		static TcpListener listener;
		/// <summary>The open connections: the clients on the server, the server on a client.</summary>
		static readonly List<Link> links = new List<Link>();

		/// <summary>Listens on 127.0.0.1:port for up to `connections` clients; OnServerInitialized follows.</summary>
		public static NetworkConnectionError InitializeServer(int connections, int port, bool useNat)
		{
			var l = new TcpListener(IPAddress.Loopback, port);
			try
			{
				l.Start();
			}
			catch (SocketException e)
			{
				Debug.Log("Network: cannot listen on port " + port + ": " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			listener = l;
			Interlocked.Increment(ref Engine.RealTimeUsers);
			Link.AcceptAll(l, link => Accepted(l, link, connections));
			Engine.Post(() => Engine.Broadcast("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		static void Accepted(TcpListener l, Link link, int connections)
		{
			lock (links)
			{
				if (listener != l || links.Count >= connections)
				{
					link.Send("FULL");
					link.Close();
					return;
				}
				links.Add(link);
			}
			link.Send("OK");
			var player = new NetworkPlayer { ipAddress = link.address };
			Engine.Post(() => { if (!link.closedHere) Engine.Broadcast("OnPlayerConnected", player); });
			link.Start(Deliver, lost =>
			{
				lock (links) links.Remove(link);
				Engine.Broadcast("OnPlayerDisconnected", player);
			});
		}

		/// <summary>Connects at once (loopback only): NoError once the server has taken us, else an error and OnFailedToConnect.</summary>
		public static NetworkConnectionError Connect(string ip, int port, string password)
		{
			NetworkConnectionError error = NetworkConnectionError.IncorrectParameters;
			IPAddress address;
			if (IPAddress.TryParse(ip, out address) && IPAddress.IsLoopback(address))
			{
				error = NetworkConnectionError.ConnectionFailed;
				var client = new TcpClient();
				Link link = null;
				try
				{
					if (client.ConnectAsync(address, port).Wait(1000))
					{
						link = new Link(client);
						client.ReceiveTimeout = 2000;
						string[] answer = link.Receive();
						client.ReceiveTimeout = 0;
						if (answer != null && answer[0] == "OK")
						{
							lock (links) links.Add(link);
							link.Start(Deliver, lost =>
							{
								lock (links) links.Remove(link);
								Engine.Broadcast("OnDisconnectedFromServer", lost ? NetworkDisconnection.LostConnection : NetworkDisconnection.Disconnected);
							});
							return NetworkConnectionError.NoError;
						}
						if (answer != null && answer[0] == "FULL")
							error = NetworkConnectionError.TooManyConnectedPlayers;
					}
				}
				catch (Exception)
				{
				}
				if (link != null) link.Close();
				else client.Close();
			}
			Engine.Post(() => Engine.Broadcast("OnFailedToConnect", error));
			return error;
		}

		/// <summary>Closes the server or the connection; only the other side hears of it.</summary>
		public static void Disconnect()
		{
			lock (links)
			{
				foreach (Link l in links) l.Close();
				links.Clear();
			}
			if (listener == null) return;
			listener.Stop();
			listener = null;
			Interlocked.Decrement(ref Engine.RealTimeUsers);
		}

		internal static bool isServer { get { return listener != null; } }

		/// <summary>Sends an RPC (object name, method, and the argument if any) to every connection.</summary>
		internal static void Send(string objectName, string method, string arg)
		{
			string[] fields = arg == null ? new[] { objectName, method } : new[] { objectName, method, arg };
			lock (links) foreach (Link l in links) l.Send(fields);
		}

		static void Deliver(string[] fields)
		{
			if (fields.Length >= 2) Invoke(fields[0], fields[1], fields.Length > 2 ? fields[2] : null);
		}

		/// <summary>Runs the [RPC] method of that name on the scripts of the named object.</summary>
		internal static void Invoke(string objectName, string method, string arg)
		{
			GameObject go = GameObject.Find(objectName);
			bool found = false;
			if (go != null)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour)
						foreach (MethodInfo mi in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
							if (mi.Name == method && mi.IsDefined(typeof(RPC), true))
							{
								mi.Invoke(c, mi.GetParameters().Length == 0 ? null : new object[] { arg });
								found = true;
								break;
							}
			if (!found) Debug.Log("Network: no RPC " + method + " on " + objectName);
		}
	}

	/// <summary>Sends RPC calls to the scripts of its object, found by name on the other game.</summary>
	public class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			string arg = args.Length > 0 ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : null;
			if (mode != RPCMode.Server || !Network.isServer) Network.Send(gameObject.name, name, arg);
			if (mode == RPCMode.All || (mode == RPCMode.Server && Network.isServer)) Network.Invoke(gameObject.name, name, arg);
		}
	}

	/// <summary>
	/// A TCP connection to the other game carrying lines of tab-separated fields (backslash escapes
	/// tab, newline and itself). It counts in Engine.RealTimeUsers while open.
	/// </summary>
	internal class Link
	{
		readonly TcpClient client;
		readonly StreamReader reader;
		readonly StreamWriter writer;
		bool reading;
		int open = 1;
		/// <summary>Set when this side closes: from then on nothing received is delivered.</summary>
		internal volatile bool closedHere;
		internal readonly string address;

		internal Link(TcpClient client)
		{
			this.client = client;
			client.NoDelay = true;
			address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
			reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
			writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
			Interlocked.Increment(ref Engine.RealTimeUsers);
		}

		/// <summary>Hands each connection the listener accepts to accepted, on a thread of its own, until the listener stops.</summary>
		internal static void AcceptAll(TcpListener listener, Action<Link> accepted)
		{
			new Thread(() =>
			{
				while (true)
				{
					Link link;
					try
					{
						link = new Link(listener.AcceptTcpClient());
					}
					catch (Exception)
					{
						return;
					}
					accepted(link);
				}
			}) { IsBackground = true }.Start();
		}

		internal void Send(params string[] fields)
		{
			var line = new StringBuilder();
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0) line.Append('\t');
				line.Append(fields[i].Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"));
			}
			lock (writer)
			{
				try
				{
					writer.Write(line.Append('\n').ToString());
					writer.Flush();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>The fields of the next line, or null at the end of the connection.</summary>
		internal string[] Receive()
		{
			string line = reader.ReadLine();
			if (line == null) return null;
			var fields = new List<string>();
			var field = new StringBuilder();
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c == '\t') { fields.Add(field.ToString()); field.Clear(); }
				else if (c == '\\' && i + 1 < line.Length)
				{
					c = line[++i];
					field.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else field.Append(c);
			}
			fields.Add(field.ToString());
			return fields.ToArray();
		}

		/// <summary>
		/// Reads on a thread of its own. Each line goes to onLine and the end to onEnd (true when the
		/// connection broke rather than closed), on the main thread, and only while this side is open.
		/// </summary>
		internal void Start(Action<string[]> onLine, Action<bool> onEnd)
		{
			reading = true;
			new Thread(() =>
			{
				bool lost = false;
				try
				{
					for (string[] f = Receive(); f != null; f = Receive())
					{
						string[] fields = f;
						Engine.Post(() => { if (!closedHere) onLine(fields); });
					}
				}
				catch (Exception)
				{
					lost = true;
				}
				client.Close();
				End();
				Engine.Post(() => { if (!closedHere) onEnd(lost); });
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Closes this side. Sending stops at once; the reading thread closes the socket when the
		/// other game, having read everything, closes its side too.
		/// </summary>
		internal void Close()
		{
			closedHere = true;
			End();
			try
			{
				client.Client.Shutdown(SocketShutdown.Send);
			}
			catch (Exception)
			{
			}
			if (!reading) client.Close();
		}

		void End()
		{
			if (Interlocked.Exchange(ref open, 0) == 1) Interlocked.Decrement(ref Engine.RealTimeUsers);
		}
	}
}
