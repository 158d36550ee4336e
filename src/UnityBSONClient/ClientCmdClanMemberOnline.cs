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
			this.members = DecodeList<ClanMemberDAO>(obj["members"]);
		}
	}
}
