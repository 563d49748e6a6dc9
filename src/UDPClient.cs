using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Finds LAN games: listens on the discovery port and lists in Servers every game heard in the
/// last two seconds, the first heard first.
/// </summary>
public static class UDPClient
{
	public class Server
	{
		public string ip;
		public string name;
		internal DateTime heard;
	}

	static readonly object sync = new object();
	static UdpClient socket;
	static Server[] servers = new Server[0];

	/// <summary>A fresh array each time the list changes, so the main thread reads it as it is.</summary>
	public static Server[] Servers
	{
		get { lock (sync) return servers; }
	}

	public static void Create()
	{
		Quit();
		var s = new UdpClient();
		s.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		try
		{
			s.Client.Bind(new IPEndPoint(IPAddress.Any, UDPServer.PORT));
		}
		catch (SocketException e)
		{
			s.Close();
			Debug.Log("UDPClient: cannot listen on port " + UDPServer.PORT + ": " + e.Message);
			return;
		}
		s.Client.ReceiveTimeout = 500;
		lock (sync)
			socket = s;
		new Thread(() => Listen(s)) { IsBackground = true }.Start();
	}

	static void Listen(UdpClient s)
	{
		var found = new List<Server>();
		while (true)
		{
			IPEndPoint from = null;
			string text = null;
			try
			{
				text = Encoding.UTF8.GetString(s.Receive(ref from));
			}
			catch (Exception)
			{
				// a timeout, or the socket closed by Quit
			}
			lock (sync)
			{
				if (socket != s)
					return;
				DateTime now = DateTime.UtcNow;
				found.RemoveAll(x => (now - x.heard).TotalSeconds > 2);
				if (text != null)
				{
					string ip = from.Address.ToString();
					string name = text.Split(';')[0];
					Server server = found.Find(x => x.ip == ip && x.name == name);
					if (server == null)
						found.Add(server = new Server { ip = ip, name = name });
					server.heard = now;
				}
				servers = found.ToArray();
			}
		}
	}

	public static void Quit()
	{
		lock (sync)
		{
			if (socket != null)
				socket.Close();
			socket = null;
			servers = new Server[0];
		}
	}
}
