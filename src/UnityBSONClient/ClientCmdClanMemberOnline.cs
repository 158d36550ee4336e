using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push with the full list of clan members now online.
	/// </summary>
	public class ClientCmdClanMemberOnline : BaseClientCmd
	{
		public Collection<ClanMemberDAO> members;

		public ClientCmdClanMemberOnline()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["members"].isNone)
			{
				this.members = new Collection<ClanMemberDAO>();
				BSONArray membersArray = (BSONArray)obj["members"];
				for (int i = 0; i < membersArray.Count; i++)
				{
					ClanMemberDAO dao = new ClanMemberDAO();
					dao.decode(membersArray[i]);
					this.members.Add(dao);
				}
			}
		}
	}
}
