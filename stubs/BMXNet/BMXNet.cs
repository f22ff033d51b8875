// Stand-in for the RPMS broker client library (BMXNet): the session types the modules use.
// Every call is answered in-process by GalvoZa.BMXNet.Server.RpmsServer from the site data file.
using System;
using System.Collections.Generic;
using System.Data;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;

namespace GalvoZa.BMXNet
{
	/// <summary>The broker's session logging interface; LocalSession implements it.</summary>
	public interface Log
	{
		void Log(string level, string source, params string[] lines);
	}

	public class LocalEventArgs : EventArgs
	{
		public LocalEventArgs(string eventType, string details)
		{
			EventType = eventType;
			Details = details;
		}

		public string EventType { get; private set; }
		public string Details { get; private set; }
	}

	public class BMXNetException : Exception
	{
		public BMXNetException(string message) : base(message) { }
	}

	/// <summary>Implemented by controls that are handed the local session.</summary>
	public interface LocalConsumer
	{
		LocalSession LocalSession { get; set; }
	}

	/// <summary>Implemented by controls that are handed the remote (server) session.</summary>
	public interface RemoteSessionConsumer
	{
		RemoteSession RemoteSession { get; set; }
	}

	/// <summary>
	/// The signed-in connection to the server. RpcResult holds the raw reply text of the last
	/// TableFromRPC/TableFromCommand call (TransmitRPC leaves it alone and returns its reply).
	/// </summary>
	public class RemoteSession
	{
		private readonly RpmsServer _server;
		private readonly RpmsUser _user;

		internal RemoteSession(RpmsServer server, RpmsUser user)
		{
			_server = server;
			_user = user;
		}

		internal RpmsServer Server { get { return _server; } }

		public User User { get { return _user; } }

		public string RpcResult { get; private set; } = "";

		public string TransmitRPC(string rpc, string args)
		{
			return TransmitRPC(rpc, args, null);
		}

		public string TransmitRPC(string rpc, string args, string context)
		{
			return _server.Transmit(new RpcCall(rpc, args, context, _user));
		}

		/// <summary>Null on failure; RpcResult then holds the server's message.</summary>
		public DataTable TableFromRPC(string rpc, string args, string context)
		{
			RpcCall call = new RpcCall(rpc, args, context, _user);
			DataTable table = _server.Table(call);
			RpcResult = call.Result ?? "";
			return table;
		}

		/// <summary>A broker command "NAME^arg1^arg2..."; never null (an empty table on failure).</summary>
		public DataTable TableFromCommand(string command)
		{
			string[] pieces = (command ?? "").Split(new[] { '^' }, 2);
			RpcCall call = new RpcCall(pieces[0], pieces.Length > 1 ? pieces[1] : "", null, _user);
			DataTable table = _server.Table(call);
			RpcResult = call.Result ?? "";
			return table ?? new DataTable(pieces[0]);
		}

		/// <summary>Writes the changed rows into the server's data and accepts them.</summary>
		public bool SaveChanges(DataTable table)
		{
			if (table == null)
				return false;
			if (table.GetChanges() == null)
				return true;
			if (!_server.SaveTable(table, _user))
				return false;
			table.AcceptChanges();
			return true;
		}
	}

	/// <summary>The client-side session: context, signed-in user, event services and the log.</summary>
	public class LocalSession : Log
	{
		private readonly RpmsContext _context;
		private readonly RpmsUser _user;
		private readonly LocalEventServices _eventServices = new LocalEventServices();

		internal LocalSession(RpmsContext context, RpmsUser user)
		{
			_context = context;
			_user = user;
		}

		public Context Context { get { return _context; } }

		public User User { get { return _user; } }

		public LocalEventServices EventServices { get { return _eventServices; } }

		void Log.Log(string level, string source, params string[] lines)
		{
			foreach (string line in lines ?? new string[0])
				Console.WriteLine("[" + level + "] " + source + ": " + line);
		}
	}
}
