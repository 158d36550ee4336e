/*
 * Encodes a battle gift request: the battle reference, gold and chicken amounts and a text
 * message, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBattleGift : BaseServerCmd
	{
		public int battleRef;

		public int gold;

		public int chicken;

        public string msg;

        public ServerCmdBattleGift()
		{
		}

		public ServerCmdBattleGift(int battleRef, int gold, int chicken, string msg)
		{
			this.battleRef = battleRef;
            this.gold = gold;
            this.chicken = chicken;
            this.msg = msg;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            // Until addId has been called, id is still 0.
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["battleRef"] = this.battleRef;
            bSONObject ["gold"] = this.gold;
            bSONObject ["chicken"] = this.chicken;
            // The parameterless constructor leaves msg null, and it is assigned here unchanged.
            bSONObject ["msg"] = this.msg;
            return bSONObject;
		}
	}
}
