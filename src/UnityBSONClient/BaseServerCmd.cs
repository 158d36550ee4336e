/*
 * Abstract base for every outgoing command: holds the request id that each subclass's encode
 * writes.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public abstract class BaseServerCmd : IServerCmd
	{
        public uint id;

        public abstract BSONObject encode ();

		/// <summary>
		/// Sets the request id; until it is called, id keeps its default of 0.
		/// </summary>
		public void addId(uint counter)
		{
			this.id = counter;
		}
	}
}
