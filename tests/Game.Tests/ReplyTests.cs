using System.Collections.Generic;
using Kernys.Bson;
using UnityBSONClient;
using Xunit;

/// <summary>
/// Replies decoded through CmdManager.decodeBSON from documents built as the server sends them, one
/// for each way the decoding branches.
/// </summary>
public class ReplyTests
{
	private static BSONObject Reply(string meta)
	{
		BSONObject reply = new BSONObject();
		reply["id"] = 7;
		reply["meta"] = meta;
		return reply;
	}

	private static IClientCmd Decode(BSONObject reply)
	{
		// Through the bytes, as the wire carries them.
		return new CmdManager().decodeBSON(SimpleBSON.Load(SimpleBSON.Dump(reply)));
	}

	/// <summary>A building record as the server sends it.</summary>
	public static BSONObject Building(int id, int templateID, int position, int status, int timer, bool bonus)
	{
		BSONObject building = new BSONObject();
		building["id"] = id;
		building["buildingRef"] = templateID;
		building["position"] = position;
		building["status"] = status;
		building["upgradeTimer"] = timer;
		building["workers"] = 0;
		building["storage"] = 0;
		building["workerTimer"] = 0;
		building["bonus"] = bonus;
		return building;
	}

	private static BSONObject Credit()
	{
		BSONObject credit = new BSONObject();
		credit["jewels"] = 12;
		credit["gold"] = 300;
		credit["chicken"] = 40;
		return credit;
	}

	[Fact]
	public void OptionalDaoIsReadOnlyWhenPresent()
	{
		BSONObject refused = Reply("ClientCmdBuildingBuyResp");
		refused["errorCode"] = 2;
		refused["credit"] = Credit();
		ClientCmdBuildingBuyResp absent = (ClientCmdBuildingBuyResp)Decode(refused);
		Assert.Equal(2, absent.errorCode);
		Assert.Null(absent.building);
		Assert.Null(absent.storageBuildings);
		Assert.Equal(300, absent.credit.gold);

		BSONObject accepted = Reply("ClientCmdBuildingBuyResp");
		accepted["errorCode"] = -1;
		accepted["credit"] = Credit();
		accepted["building"] = Building(9, 101, 55, 1, 30, true);
		ClientCmdBuildingBuyResp present = (ClientCmdBuildingBuyResp)Decode(accepted);
		Assert.Equal(-1, present.errorCode);
		Assert.Equal(55, present.building.position);
		Assert.Equal(30, present.building.upgradeTimer);
		Assert.True(present.building.bonus);
	}

	[Fact]
	public void CollectionOfDaosKeepsOrderAndLongTimestamps()
	{
		BSONObject reply = Reply("ClientCmdClanChatMsgResp");
		BSONArray messages = new BSONArray();
		long[] stamps = { 1765000000000L, 1765000000123L };
		for (int i = 0; i < stamps.Length; i++)
		{
			BSONObject message = new BSONObject();
			message["id"] = i + 1;
			message["msg"] = "hello " + i;
			message["author"] = "player" + i;
			message["timestamp"] = stamps[i];
			messages.Add(message);
		}
		reply["chatMsgs"] = messages;
		ClientCmdClanChatMsgResp chat = (ClientCmdClanChatMsgResp)Decode(reply);
		Assert.Equal(2, chat.chatMsgs.Count);
		Assert.Equal("hello 1", chat.chatMsgs[1].msg);
		Assert.Equal(stamps[0], chat.chatMsgs[0].timestamp);
		Assert.Equal(stamps[1], chat.chatMsgs[1].timestamp);
	}

	[Fact]
	public void ListOfBooleansAndUnknownMeta()
	{
		BSONObject reply = Reply("ClientCmdVersionCheckResp");
		BSONArray checks = new BSONArray();
		checks.Add(true);
		checks.Add(false);
		checks.Add(true);
		reply["hashCheck"] = checks;
		ClientCmdVersionCheckResp version = (ClientCmdVersionCheckResp)Decode(reply);
		Assert.Equal(new List<bool> { true, false, true }, version.hashCheck);

		Assert.Null(Decode(Reply("ClientCmdNoSuchThing")));
	}
}
