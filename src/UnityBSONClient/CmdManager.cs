using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

namespace UnityBSONClient
{
	/// <summary>
	/// Numbers and queues the outgoing commands of one connection, and turns each incoming
	/// document into the ClientCmd class its "meta" names.
	/// </summary>
	public class CmdManager
	{
		private uint counter;

		private Queue<IServerCmd> serverCmds;

		public CmdManager()
		{
			this.counter = 0;
			this.serverCmds = new Queue<IServerCmd>();
		}

		/// <summary>
		/// Gives the command the next id of this connection, counting up from 1, and queues it.
		/// </summary>
		public void addServerCmd(IServerCmd cmd)
		{
			BaseServerCmd baseServerCmd = cmd as BaseServerCmd;
			if (baseServerCmd != null)
			{
				baseServerCmd.addId(++this.counter);
			}
			this.serverCmds.Enqueue(cmd);
		}

		/// <summary>
		/// The live queue, not a copy: the sender dequeues from it.
		/// </summary>
		public Queue<IServerCmd> getServerCmds()
		{
			return this.serverCmds;
		}

		/// <summary>
		/// "meta" is the bare class name, e.g. "ClientCmdBuildingBuyResp". A name that is no
		/// ClientCmd class of this namespace gives null, so an unknown push is skipped; a decode
		/// that fails throws to the caller.
		/// </summary>
		public IClientCmd decodeBSON(BSONObject obj)
		{
			string meta = obj["meta"].stringValue;
			Type type = typeof(CmdManager).Assembly.GetType(typeof(CmdManager).Namespace + "." + meta);
			if (type == null || type.IsAbstract || !typeof(IClientCmd).IsAssignableFrom(type))
			{
				Debug.LogWarning("Unknown client command: " + meta);
				return null;
			}

			IClientCmd cmd = (IClientCmd)Activator.CreateInstance(type);
			cmd.decode(obj);
			return cmd;
		}
	}
}
