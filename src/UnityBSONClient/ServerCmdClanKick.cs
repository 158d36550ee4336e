/*
 * Encodes a request to kick one clan member, who is named by three integers: memberId, memberPid
 * and memberServerRef.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanKick : BaseServerCmd
	{
		public int memberId;

        public int memberPid;

        public int memberServerRef;

        /// <summary>
        /// This is the only constructor, so all three member identifiers have to be given together.
        /// </summary>
        public ServerCmdClanKick(int memberId, int memberPid, int memberServerRef)
		{
			this.memberId = memberId;
            this.memberPid = memberPid;
            this.memberServerRef = memberServerRef;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["memberId"] = this.memberId;
            bSONObject ["memberPid"] = this.memberPid;
            bSONObject ["memberServerRef"] = this.memberServerRef;
            return bSONObject;
		}
	}
}
