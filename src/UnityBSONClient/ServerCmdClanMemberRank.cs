/*
 * Encodes a request to set a clan member's rank, naming the member by memberId, memberPid and
 * memberServerRef and adding the new rank value.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanMemberRank : BaseServerCmd
	{
		public int memberId;

        public int memberPid;

        public int memberServerRef;

        public int rank;

        /// <summary>
        /// This is the only constructor, so all four values have to be given together.
        /// </summary>
        public ServerCmdClanMemberRank(int memberId, int memberPid, int memberServerRef, int rank)
		{
			this.memberId = memberId;
            this.memberPid = memberPid;
            this.memberServerRef = memberServerRef;
            this.rank = rank;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["memberId"] = this.memberId;
            bSONObject ["memberPid"] = this.memberPid;
            bSONObject ["memberServerRef"] = this.memberServerRef;
            // rank is sent as a plain int, and nothing here checks its range.
            bSONObject ["rank"] = this.rank;
            return bSONObject;
		}
	}
}
