using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The social jobs against the server stand-in, run as a user runs them: the leaderboards, a
/// player's and an alliance's details, the alliance in the alliance cave, joining, the inbox's
/// answers, the alliance chat and the mail. What other players do, they do from their own
/// connection (OtherPlayer).
/// </summary>
public class SocialTests
{
	[Fact]
	public void PlayerLeaderboardPagesAndSearches()
	{
		using (GameRun run = new GameRun())
		{
			LeaderboardScreen board = OpenLeaderboard(run);
			Assert.Contains(Cards<LeaderboardCard>(board), card => card.NameText.text == GameState.PlayerState.Name);
			// The board opens on the player's own page, the last one: the newcomer has no skulls.
			Assert.Equal(LocalizationDB.GetStringForID(309) + " 2/2", board.pageCounter.text);

			board.scrollUpButton.SimulateClick();
			Assert.True(run.StepUntil(() => board.pageCounter.text.EndsWith(" 1/2")));
			Assert.DoesNotContain(Cards<LeaderboardCard>(board), card => card.NameText.text == GameState.PlayerState.Name);

			board.SearchField.Text = "jake";
			Assert.True(run.StepUntil(() => Cards<LeaderboardCard>(board).Length == 3));
			Assert.All(Cards<LeaderboardCard>(board), card => Assert.StartsWith("Jake", card.NameText.text));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void PlayerDetailsAndInviteToTheAlliance()
	{
		using (GameRun run = new GameRun())
		{
			CreateAlliance(run, "Iron Gulls", false).OnCloseBtnClicked();
			LeaderboardScreen board = OpenLeaderboard(run);
			board.SearchField.Text = "Jake1";
			Assert.True(run.StepUntil(() => Cards<LeaderboardCard>(board).Length == 1));
			Cards<LeaderboardCard>(board)[0].VisitButton.SimulateClick();
			PlayerDetailScreen details = UnityEngine.Object.FindObjectOfType<PlayerDetailScreen>();
			Assert.Equal("Jake1", details.NameTextMesh.text);
			Assert.True(run.StepUntil(() => details.inviteButton.gameObject.activeSelf && details.AllianceTextMesh.text == "-"));

			details.inviteButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(166))));
			using (OtherPlayer jake = new OtherPlayer("Jake1"))
			{
				jake.Call("ServerCmdClanInviteAccept", new BsonDocument("clanId", PlayerAlliance.AllianceID));
			}
			// The leader's inbox takes in the mail that the invitation was accepted.
			Assert.True(run.StepUntil(() => MessageManager.ActiveInstance.InBox.Any(message => message.Type == UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_INVITE_ACCEPT)));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AllianceLeaderboardAndAllianceDetails()
	{
		using (GameRun run = new GameRun())
		{
			LeaderboardScreen board = OpenLeaderboard(run);
			Click(board, "Tab2");
			Assert.True(run.StepUntil(() => Cards<AllianceCard>(board).Length == 1));
			AllianceCard card = Cards<AllianceCard>(board)[0];
			Assert.Equal("Sea Dogs", card.NameText.text);
			Assert.Equal("300", card.SkullsText.text);

			card.DetailsButton.SimulateClick();
			Assert.True(run.StepUntil(() => AllianceRealDetailScreen.ActiveInstance != null));
			AllianceRealDetailScreen details = AllianceRealDetailScreen.ActiveInstance;
			Assert.Equal("Sea Dogs", details.NameTextMesh.text);
			Assert.Equal("2", details.MembersTextMesh.text);
			Assert.Equal(new[] { "Morgan Flint", "Anne Tide" }, Cards<AllianceMemberCard>(details).Select(member => member.NameText.text));

			// The closed leaderboard takes the alliance list that the cave asks for too.
			details.closeBtn.SimulateClick();
			board.CloseButton.SimulateClick();
			AllianceScreen cave = OpenCave(run);
			Click(cave, "Tab2");
			Assert.True(run.StepUntil(() => Cards<AllianceCard>(cave).Length == 1));
			Assert.Equal("Sea Dogs", Cards<AllianceCard>(cave)[0].NameText.text);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AllianceIsCreatedSetUpManagedAndLeft()
	{
		using (GameRun run = new GameRun())
		{
			int gold = GameState.PlayerState.Gold;
			AllianceScreen cave = CreateAlliance(run, "sea dogs", false, false);
			Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(121))));
			cave.OnCloseBtnClicked();
			cave = CreateAlliance(run, "Iron Gulls", false);
			Assert.Equal(gold - GameConfiguration.AllianceFoundGold, GameState.PlayerState.Gold);
			Assert.Equal(HumanReadable.StringOfInt(GameState.PlayerState.Gold), IngameUi.ActiveInstance.coinsText.text);
			Assert.Equal("Iron Gulls", cave.allianceNameDisplay.text);

			// Jake2 joins the open alliance; reopening the cave refreshes it.
			using (OtherPlayer jake = new OtherPlayer("Jake2"))
			{
				Join(jake);
			}
			cave.OnCloseBtnClicked();
			cave = OpenCave(run);
			Assert.Equal(2, PlayerAlliance.Members.Count);
			Click(cave, "Tab2");
			Assert.Equal(new[] { GameState.PlayerState.Name, "Jake2" }, Cards<AllianceMemberCard>(cave).Select(card => card.NameText.text));

			// Promoted to vice, demoted down to the lowest rank, kicked.
			Member(cave, "Jake2").DetailsButton.SimulateClick();
			cave.PromoteMemberBtn.SimulateClick();
			Assert.True(run.StepUntil(() => Rank("Jake2") == 2));
			for (int rank = 3; rank <= 5; rank++)
			{
				Member(cave, "Jake2").DetailsButton.SimulateClick();
				cave.DegradeMemberBtn.SimulateClick();
				Assert.True(run.StepUntil(() => Rank("Jake2") == rank));
			}
			// The lowest rank: its sprite shows, and there is no demote button.
			Assert.True(Member(cave, "Jake2").RankSprites[4].gameObject.activeSelf);
			Member(cave, "Jake2").DetailsButton.SimulateClick();
			Assert.False(cave.DegradeMemberBtn.gameObject.activeSelf);
			cave.btnKickMember.SimulateClick();
			Assert.True(run.StepUntil(() => PlayerAlliance.Members.Count == 1 && Cards<AllianceMemberCard>(cave).Length == 1));
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(174).Replace("[NAME]", "Jake2")));
			// The window has taken in the reply before the user goes on.
			Assert.True(run.StepUntil(() => PlayerAlliance.LastAction == PlayerAlliance.ActionType.None));

			// Join rule "on request", 100 skulls at least: the plus button is held for a step.
			cave.StatusToggleControl.SimulateClick();
			cave.minSkullsUpControl.Press();
			Assert.True(run.StepUntil(() => cave.minSkullsTextMesh.text == "100"));
			cave.minSkullsUpControl.Release();
			cave.btnChangeStatus.SimulateClick();
			Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(126))));
			Assert.Equal(1, PlayerAlliance.Status);
			Assert.Equal(100, PlayerAlliance.MinSkullsToEnter);

			// The last member leaves: the alliance is dissolved.
			Member(cave, GameState.PlayerState.Name).DetailsButton.SimulateClick();
			cave.btnLeaveAlliance.SimulateClick();
			UnityEngine.Object.FindObjectOfType<ConfirmScreen>().confirmButton.SimulateClick();
			Assert.True(run.StepUntil(() => PlayerAlliance.AllianceID == 0 && cave.allianceNameInput.gameObject.activeSelf));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void JoiningAnAllianceAfterTheClientsRefusals()
	{
		using (GameRun run = new GameRun())
		using (OtherPlayer morgan = new OtherPlayer("Morgan Flint"))
		{
			// The leader of the Sea Dogs asks for 50 skulls; the newcomer has none.
			morgan.Call("ServerCmdClanStatus", new BsonDocument { { "clanStatus", 0 }, { "minSkulls", 50 } });
			AllianceScreen cave = OpenCave(run);
			Click(cave, "Tab2");
			Assert.True(run.StepUntil(() => Cards<AllianceCard>(cave).Length == 1));
			AllianceRealDetailScreen details = Details(run, Cards<AllianceCard>(cave)[0]);
			details.joinButton.SimulateClick();
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(144)));
			details.closeBtn.SimulateClick();

			// No skulls asked any more, joining on request, but the cave is still at level 1.
			morgan.Call("ServerCmdClanStatus", new BsonDocument { { "clanStatus", 1 }, { "minSkulls", 0 } });
			BuildingState caveState = GameState.PlayerState.AllianceCaveState;
			BuildingTemplate level2 = caveState.Template;
			caveState.Template = TemplateDB.GetBuildingTemplateByType(level2.TypeID, 1);
			details = Details(run, Cards<AllianceCard>(cave)[0]);
			details.joinButton.SimulateClick();
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(130)));

			// At level 2 the request goes to the leader; once he grants it, the player is in.
			caveState.Template = level2;
			details.joinButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(191))));
			Assert.Equal(0, PlayerAlliance.AllianceID);
			morgan.Call("ServerCmdClanRequestAccept", new BsonDocument { { "userId", GameState.PlayerState.UserID }, { "userPid", 0 }, { "userServerRef", 1 } });
			Assert.True(run.StepUntil(() => PlayerAlliance.AllianceID == 1));
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(187).Replace("[NAME]", "Sea Dogs")));
			Assert.True(run.StepUntil(() => cave.allianceNameDisplay.gameObject.activeSelf && cave.allianceNameDisplay.text == "Sea Dogs"));
			Assert.Equal(3, PlayerAlliance.Members.Count);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void InvitationAndJoinRequestAnsweredFromTheInbox()
	{
		using (GameRun run = new GameRun())
		using (OtherPlayer morgan = new OtherPlayer("Morgan Flint"))
		using (OtherPlayer jake = new OtherPlayer("Jake2"))
		{
			ChatScreen chat = OpenChat(run);

			// Morgan Flint invites the player into the Sea Dogs; the player declines.
			MessageDetailScreen message = OpenMessage(run, chat, UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_INVITE, () => Invite(morgan));
			Assert.Equal("Sea Dogs", message.NameTextMesh.text);
			message.denyButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(193))));
			Assert.Equal(0, PlayerAlliance.AllianceID);

			// Jake2 asks to join the player's alliance; the player lets him in.
			CreateAlliance(run, "Iron Gulls", true).OnCloseBtnClicked();
			message = OpenMessage(run, chat, UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_REQUEST, () => Join(jake));
			Assert.True(run.StepUntil(() => message.NameTextMesh.text == "Jake2"));
			message.acceptButton.SimulateClick();
			Assert.True(run.StepUntil(() => PlayerAlliance.Members.Count == 2));
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(166)));
			Assert.Contains(PlayerAlliance.Members, member => member.member.name == "Jake2");

			// Jake3 asks too; the player turns him down and he is told so.
			using (OtherPlayer other = new OtherPlayer("Jake3"))
			{
				message = OpenMessage(run, chat, UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_REQUEST, () => Join(other));
				// A visit tapped before his profile has arrived does nothing.
				run.Click(message.visitButton);
				Assert.True(run.StepUntil(() => message.NameTextMesh.text == "Jake3"));
				message.denyButton.SimulateClick();
				Assert.True(run.StepUntil(() => GameRun.Shown(LocalizationDB.GetStringForID(180))));
				Assert.True(other.Heard("ClientCmdMessage", push => push.Contains("inbox") && push["inbox"][0]["type"] == UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_REQUEST_DENY));
				Assert.Equal(2, PlayerAlliance.Members.Count);
			}
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AllianceChatWithTheMembersOnline()
	{
		using (GameRun run = new GameRun())
		using (OtherPlayer jake = new OtherPlayer("Jake2"))
		{
			CreateAlliance(run, "Iron Gulls", false).OnCloseBtnClicked();
			Join(jake);
			ChatScreen chat = OpenChat(run);

			chat.messageTextInput.Text = "Ahoy";
			chat.sendButton.SimulateClick();
			Assert.True(run.StepUntil(() => jake.Heard("ClientCmdClanChatMsgResp", push => push["chatMsgs"][0]["msg"] == "Ahoy")));
			jake.Call("ServerCmdClanChatMsg", new BsonDocument("msg", "Aye"));
			Assert.True(run.StepUntil(() => Cards<ChatMessage>(chat).Any(card => card.messageTextMesh.text == "Aye")));

			ChatMessage[] cards = Cards<ChatMessage>(chat);
			Assert.Equal(new[] { "Ahoy", "Aye" }, cards.Select(card => card.messageTextMesh.text).OrderBy(text => text));
			ChatMessage jakes = cards.First(card => card.messageTextMesh.text == "Aye");
			Assert.Equal("Jake2", jakes.AuthorName);
			Assert.False(jakes.isOnline);
			// The player's own line shows once, dated by the server's echo.
			Assert.NotEqual(string.Empty, cards.First(card => card.messageTextMesh.text == "Ahoy").dateTextMesh.text);
			// The same line sent again shows again, and its echo dates it.
			chat.messageTextInput.Text = "Ahoy";
			chat.sendButton.SimulateClick();
			Assert.True(run.StepUntil(() => Cards<ChatMessage>(chat).Count(card => card.messageTextMesh.text == "Ahoy" && card.dateTextMesh.text != string.Empty) == 2));

			// Jake3 joins too: the members-online list that follows marks Jake2's line online.
			using (OtherPlayer other = new OtherPlayer("Jake3"))
			{
				Join(other);
				Assert.True(run.StepUntil(() => jakes.isOnline));
			}
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void InboxAndOutboxTakeTheMail()
	{
		using (GameRun run = new GameRun())
		using (OtherPlayer morgan = new OtherPlayer("Morgan Flint"))
		{
			ChatScreen chat = ChatScreen.ActiveInstance;
			int inbox = Cards<InOutBoxMessage>(chat.inboxScroller).Length;
			int outbox = Cards<InOutBoxMessage>(chat.outboxScroller).Length;
			Invite(morgan);
			Assert.True(run.StepUntil(() => Cards<InOutBoxMessage>(chat.inboxScroller).Length == inbox + 1));
			Assert.Equal("Morgan Flint", Cards<InOutBoxMessage>(chat.inboxScroller).Last().nameTextMesh.text);
			Assert.Equal("Invitation to the alliance Sea Dogs", Cards<InOutBoxMessage>(chat.inboxScroller).Last().messageTextMesh.text);
			// The chat is closed: its icon flashes for the new mail.
			run.Step(10);
			Assert.NotEqual(Color.white, chat.chatIcon.color);

			// Accepting the invitation mails the alliance's leader: that mail is in the outbox.
			OpenChat(run);
			Cards<InOutBoxMessage>(chat.inboxScroller).Last().hitBox.SimulateClick();
			MessageDetailScreen message = UnityEngine.Object.FindObjectOfType<MessageDetailScreen>();
			Assert.Equal("Morgan Flint", message.HeaderText.text);
			Assert.Equal(LocalizationDB.GetStringForID(183), message.DescriptionText.text);
			Assert.True(run.StepUntil(() => PlayerAlliance.cEntry != null && PlayerAlliance.cEntry.ID == 1));
			message.acceptButton.SimulateClick();
			Assert.True(run.StepUntil(() => PlayerAlliance.AllianceID == 1 && Cards<InOutBoxMessage>(chat.outboxScroller).Length == outbox + 1));
			Assert.Equal(UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_INVITE_ACCEPT, MessageManager.ActiveInstance.OutBox.Last().Type);
			Assert.True(morgan.Heard("ClientCmdMessage", push => push.Contains("inbox") && push["inbox"][0]["type"] == UnityBSONClient.MessageDAO.MSG_TYPE_CLAN_INVITE_ACCEPT));
			// The outbox card names the mail's receiver and what it is about.
			InOutBoxMessage sent = Cards<InOutBoxMessage>(chat.outboxScroller).Last();
			Assert.Equal("Morgan Flint", sent.nameTextMesh.text);
			Assert.Equal("Invitation to Sea Dogs accepted", sent.messageTextMesh.text);
			Assert.Empty(EngineHost.Errors);
		}
	}

	/// <summary>
	/// Clicks an alliance card's details button and returns the details window that the reply opens.
	/// </summary>
	static AllianceRealDetailScreen Details(GameRun run, AllianceCard card)
	{
		AllianceRealDetailScreen before = AllianceRealDetailScreen.ActiveInstance;
		card.DetailsButton.SimulateClick();
		Assert.True(run.StepUntil(() => AllianceRealDetailScreen.ActiveInstance != null && AllianceRealDetailScreen.ActiveInstance != before));
		return AllianceRealDetailScreen.ActiveInstance;
	}

	static ChatScreen OpenChat(GameRun run)
	{
		ChatScreen chat = ChatScreen.ActiveInstance;
		chat.toggleButton.SimulateClick();
		run.Step();
		Assert.True(chat.content.gameObject.activeSelf);
		return chat;
	}

	/// <summary>
	/// The other player asks to join the player's alliance; returns the error code (-1 none).
	/// </summary>
	static int Join(OtherPlayer applicant)
	{
		return applicant.Call("ServerCmdClanJoin", new BsonDocument("clanId", PlayerAlliance.AllianceID))["errorCode"].ToInt32();
	}

	/// <summary>
	/// The other player, leader of the Sea Dogs, invites the player.
	/// </summary>
	static void Invite(OtherPlayer leader)
	{
		UserState player = GameState.PlayerState;
		BsonDocument reply = leader.Call("ServerCmdClanInvite", new BsonDocument { { "userId", player.UserID }, { "userPid", 0 }, { "userServerRef", 1 } });
		Assert.Equal(-1, reply["errorCode"].ToInt32());
	}

	/// <summary>
	/// Another player's action that mails the player: waits for the new inbox card, of the type,
	/// and clicks it.
	/// </summary>
	static MessageDetailScreen OpenMessage(GameRun run, ChatScreen chat, int type, Action mailed)
	{
		int seen = MessageManager.ActiveInstance.InBox.Count;
		mailed();
		Assert.True(run.StepUntil(() => MessageManager.ActiveInstance.InBox.Count > seen));
		Assert.Equal(type, MessageManager.ActiveInstance.InBox.Last().Type);
		Cards<InOutBoxMessage>(chat.inboxScroller).Last().hitBox.SimulateClick();
		MessageDetailScreen message = UnityEngine.Object.FindObjectOfType<MessageDetailScreen>();
		Assert.NotNull(message);
		return message;
	}

	static AllianceMemberCard Member(Component window, string name)
	{
		return Cards<AllianceMemberCard>(window).First(card => card.NameText.text == name);
	}

	static int Rank(string name)
	{
		return PlayerAlliance.Members.First(member => member.member.name == name).member.rank;
	}

	// ---- Helpers --------------------------------------------------------------------------------

	static LeaderboardScreen OpenLeaderboard(GameRun run)
	{
		IngameUi.ActiveInstance.leaderboardBtn.SimulateClick();
		Assert.True(run.StepUntil(() => LeaderboardScreen.ActiveInstance != null && LeaderboardScreen.Cards.Count > 0));
		return LeaderboardScreen.ActiveInstance;
	}

	/// <summary>
	/// Clicks the alliance cave on the island and the alliance button of its context menu.
	/// </summary>
	static AllianceScreen OpenCave(GameRun run)
	{
		// The news the login shows are closed first.
		run.CloseNews();
		run.Tap(GameState.PlayerState.AllianceCaveState.BuildingObject.transform.position);
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(run.StepUntil(() => context.ButtonAlliance != null && context.ButtonAlliance.gameObject.activeInHierarchy));
		context.ButtonAlliance.SimulateClick();
		AllianceScreen cave = UnityEngine.Object.FindObjectOfType<AllianceScreen>();
		Assert.True(run.StepUntil(() => AllianceScreen.ActiveInstance == cave && !PlayerAlliance.WaitingForResponse));
		return cave;
	}

	/// <summary>
	/// Founds an alliance in the cave, open or on request; the cave stays open. Unless founded is false, waits until
	/// the alliance stands.
	/// </summary>
	static AllianceScreen CreateAlliance(GameRun run, string name, bool onRequest, bool founded = true)
	{
		AllianceScreen cave = OpenCave(run);
		cave.allianceNameInput.Text = name;
		if (onRequest)
		{
			cave.StatusToggleControl.SimulateClick();
		}
		cave.createAllianceBtn.SimulateClick();
		Assert.True(!founded || run.StepUntil(() => PlayerAlliance.AllianceID > 0 && cave.allianceNameDisplay.gameObject.activeSelf));
		return cave;
	}

	static T[] Cards<T>(Component window) where T : Component
	{
		return window.gameObject.GetComponentsInChildren<T>();
	}

	/// <summary>
	/// Clicks a button of a window that the scene wires by name.
	/// </summary>
	static void Click(Component window, string name)
	{
		window.gameObject.GetComponentsInChildren<tk2dUIItem>().First(item => item.name == name).SimulateClick();
	}

	/// <summary>
	/// Another player of the world, logged in on their own connection to the server stand-in.
	/// </summary>
	sealed class OtherPlayer : IDisposable
	{
		readonly TcpClient client = new TcpClient();
		readonly NetworkStream stream;
		readonly BlockingCollection<BsonDocument> received = new BlockingCollection<BsonDocument>();
		readonly ConcurrentQueue<BsonDocument> pushes = new ConcurrentQueue<BsonDocument>();
		int nextId = 1;

		public OtherPlayer(string name)
		{
			client.Connect("127.0.0.1", PlayerPrefs.GetInt(LoginScreen.ServerPortKey, 0));
			stream = client.GetStream();
			new Thread(Read) { IsBackground = true }.Start();
			Call("ServerCmdLogin", new BsonDocument { { "name", name }, { "isPortal", false }, { "serverId", 1 } });
		}

		/// <summary>Sends a request and returns its reply.</summary>
		public BsonDocument Call(string meta, BsonDocument fields)
		{
			int id = nextId++;
			BsonDocument request = new BsonDocument { { "id", id }, { "meta", meta } };
			request.AddRange(fields);
			byte[] bytes = request.ToBson();
			stream.Write(bytes, 0, bytes.Length);
			return Next(document => document["id"].ToInt32() == id);
		}

		/// <summary>Whether a push of that class that matches has come.</summary>
		public bool Heard(string meta, Func<BsonDocument, bool> match)
		{
			return pushes.Any(push => push["meta"] == meta && match(push));
		}

		/// <summary>The next document received that matches, within five seconds.</summary>
		BsonDocument Next(Func<BsonDocument, bool> match)
		{
			BsonDocument document;
			Stopwatch clock = Stopwatch.StartNew();
			while (received.TryTake(out document, TimeSpan.FromSeconds(5) - clock.Elapsed))
			{
				if (match(document))
				{
					return document;
				}
			}
			throw new TimeoutException("No such reply.");
		}

		void Read()
		{
			try
			{
				byte[] prefix = new byte[4];
				while (true)
				{
					stream.ReadExactly(prefix, 0, 4);
					byte[] bytes = new byte[BitConverter.ToInt32(prefix, 0)];
					Array.Copy(prefix, bytes, 4);
					stream.ReadExactly(bytes, 4, bytes.Length - 4);
					BsonDocument document = BsonSerializer.Deserialize<BsonDocument>(bytes);
					received.Add(document);
					pushes.Enqueue(document);
				}
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}
