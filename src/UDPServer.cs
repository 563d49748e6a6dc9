using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Announces a LAN game: while it runs, a datagram "name;kind" goes every half second to the
/// discovery port of AnnounceAddress, where UDPClient lists the game.
/// </summary>
public static class UDPServer
{
	public const int PORT = 25502;
	/// <summary>Where the announcements go: the LAN broadcast, or 127.0.0.1 for games on this machine.</summary>
	public static string AnnounceAddress = "255.255.255.255";
	static UdpClient socket;
	static Timer timer;

	public static void Create(string name, string kind)
	{
		Quit();
		UdpClient s = socket = new UdpClient();
		s.EnableBroadcast = true;
		byte[] data = Encoding.UTF8.GetBytes(name + ";" + kind);
		var to = new IPEndPoint(IPAddress.Parse(AnnounceAddress), PORT);
		timer = new Timer(delegate
		{
			try
			{
				s.Send(data, data.Length, to);
			}
			catch (Exception)
			{
			}
		}, null, 0, 500);
		Debug.Log("UDPServer: announcing " + name + " to " + AnnounceAddress);
	}

	public static void Quit()
	{
		if (socket == null)
			return;
		timer.Dispose();
		socket.Close();
		socket = null;
		Debug.Log("UDPServer: stopped");
	}
}
