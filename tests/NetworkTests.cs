/*
 * Drives pairs of host processes through the LAN and Game Center multiplayer paths and checks what
 * each side prints. Each game gets its own data folder and seed, is stepped through the menus with
 * Do, and is then advanced with the two-game RunUntil, which sends both hosts the same waits so
 * that neither side stalls while one log is watched. BothToTheFight keeps the order that
 * customizing needs: the client confirms first, and the server confirms only once its log shows
 * the client's look. The last test compares a signed-in player with one whose user is empty.
 */
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// The four commands go out in one write, and the newlines make the host read them as separate
	/// commands; each test then adds Create for the server or Join for the client.
	/// </summary>
	const string TO_LAN = "tap Play\ntap 2Play\ntap Lan\ntap OK";

	/// <summary>From customizing to the fight: the client's OK, then the server's once it has the client's look.</summary>
	static void BothToTheFight(HostRun server, HostRun client)
	{
		client.Do("tap OK");
		// RunUntil gives up after 30 seconds of wall clock and returns false, so a server that
		// never logs the client's look fails here rather than hanging.
		Assert.True(HostRun.RunUntil("Customization par", server, client));
		server.Do("tap OK");
		// Each side prints only its own state, so both logs must reach the fight before either
		// side acts.
		Assert.True(HostRun.RunUntil("[Fight Center] FIGHT", client, server));
		Assert.True(HostRun.RunUntil("[Fight Center] FIGHT", server, client));
	}

	[Fact]
	public void TwoGamesOnTheLanReachTheFightAndAPunchLandsOnTheOtherSide()
	{
		using (var server = new HostRun(HostRun.Data("TutorialsOn=0"), 1))
		using (var client = new HostRun(HostRun.Data("TutorialsOn=0"), 2))
		{
			server.Do(TO_LAN, "tap Create");
			// The client joins only after the server logs that it is announcing, so that the join
			// has a server to find.
			Assert.True(HostRun.RunUntil("UDPServer: announcing", server, client));
			client.Do(TO_LAN, "tap Join");
			Assert.True(HostRun.RunUntil("Client Connesso!", client, server));
			BothToTheFight(server, client);

			server.Do("key X");
			// The punch comes from the server, but the check is on the client's log, where the
			// client's own fighter, Monkey1, takes the hit.
			Assert.True(HostRun.RunUntil("[Monkey1] HIT", client, server));
			// The client sees the server's fighter as its foe, Monkey2, throw the punch.
			Assert.Contains("[Monkey2] ATTACK", HostRun.After(client.Log, "[Fight Center] FIGHT"));
		}
	}

	[Fact]
	public void WhenTheClientDropsTheServerShowsTheDisconnectionAndGoesBackToTheMenu()
	{
		using (var server = new HostRun(HostRun.Data("TutorialsOn=0"), 1))
		{
			using (var client = new HostRun(HostRun.Data("TutorialsOn=0"), 2))
			{
				// Unlike the first test, the client joins without waiting for the server's
				// announcement.
				server.Do(TO_LAN, "tap Create");
				client.Do(TO_LAN, "tap Join");
				Assert.True(HostRun.RunUntil("connesso!", server, client));
			}
			// Leaving the inner using disposes the client, which sends quit and kills the process
			// after 5 seconds. The server then gets 10 seconds in steps of 0.1, about 100 "wait
			// 0.1" commands, to print the disconnection.
			Assert.True(server.RunUntil("Disconnessione!", 10f));
			server.Do("screen", "tap OK");
			Assert.Contains("Text: The other player has left the game.", server.Log);
			Assert.Contains("[Fight Center] MAIN_MENU", HostRun.After(server.Log, "> tap OK"));
		}
	}

	[Fact]
	public void TwoGamesMeetOnGameCenterAndFightWithEachOthersNames()
	{
		using (var alice = new HostRun(HostRun.Data("TutorialsOn=0"), 1, "--user", "Alice"))
		{
			// Do blocks until the first host has answered, so it is running before the second host
			// starts.
			alice.Do("screen");
			using (var bob = new HostRun(HostRun.Data("TutorialsOn=0"), 2, "--user", "Bob"))
			{
				alice.Do("tap Play", "tap 2Play", "tap GC", "tap OK");
				// The joining side's log names the server by the other process's --user value, and
				// the server's log names the client the same way.
				Assert.True(HostRun.RunUntil("Nome del server: Alice", bob, alice));
				Assert.Contains("Nome del client: Bob", alice.Log);
				BothToTheFight(alice, bob);
				alice.Do("screen");
				bob.Do("screen");
				// The blue bar on each side shows the other player's user name.
				Assert.Contains("  Blue Bar: Bob\n", alice.Log);
				Assert.Contains("  Blue Bar: Alice\n", bob.Log);

				bob.Do("key X");
				Assert.True(HostRun.RunUntil("[Monkey1] HIT", alice, bob));
			}
		}
	}

	[Fact]
	public void AnAchievementUnlockedBeforeSignInIsReportedAfterItAndEnablesGameCenterPlay()
	{
		string unlocked = "Achievements=1";
		string log = HostRun.Run(HostRun.Data(unlocked), 1, "tap Play", "tap 2Play", "screen");
		Assert.Contains("Social: signed in as Player", log);
		Assert.Contains("Social: achievement com.example.gcl.monkeyboxing.p_viking reported 100%", log);
		Assert.Contains("Sending: True", log);
		Assert.Contains("[GUI_PlayMulti]\n  Local\n  Lan\n  GC\n  Back", log);

		// Same unlocked achievement, but with an empty user: the GC choice is missing and the
		// achievement is never reported.
		using (var host = new HostRun(HostRun.Data(unlocked), 1, "--user", ""))
		{
			host.Do("tap Play", "tap 2Play", "screen");
			Assert.Contains("[GUI_PlayMulti]\n  Local\n  Lan\n  Back", host.Log);
			Assert.DoesNotContain("p_viking", host.Log);
		}
	}
}
