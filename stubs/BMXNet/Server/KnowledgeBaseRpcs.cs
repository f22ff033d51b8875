// Stand-in for the RPMS server's knowledge-base editor RPCs (VEN KB EDIT PTED, AUT, DEV and
// EXAM), answered from the <knowledgeBase> tables of the site data file for the user's division,
// and for saving the ACTIVE flags the editor changes back into those tables.
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace GalvoZa.BMXNet.Server
{
	public partial class RpmsServer
	{
		private static readonly string[] KnowledgeBaseRpcs = { "VEN KB EDIT PTED", "VEN KB EDIT AUT", "VEN KB EDIT DEV", "VEN KB EDIT EXAM" };

		partial void AddKnowledgeBaseRpcs()
		{
			foreach (string rpc in KnowledgeBaseRpcs)
			{
				Tables[rpc] = KnowledgeBaseTable;
				Savers[rpc] = KnowledgeBaseSave;
			}
		}

		/// <summary>The table element of an RPC for a division, or null.</summary>
		private XElement KnowledgeBase(string rpc, string division)
		{
			return Section("knowledgeBase").Elements("table").FirstOrDefault(t => Text(t, "rpc") == rpc && Text(t, "division") == division);
		}

		/// <summary>
		/// BMXIEN, START (MOS), STOP (MOS), TYPE, TITLE, CODE, ACTIVE: one row per item of the
		/// user's division. Refused (null) without a division or a table for it.
		/// </summary>
		private DataTable KnowledgeBaseTable(RpcCall call)
		{
			RpmsDivision division = call.User == null ? null : call.User.Division as RpmsDivision;
			if (division == null)
			{
				call.Result = "No division is selected.";
				return null;
			}
			XElement source = KnowledgeBase(call.Name, division.Ien);
			if (source == null)
			{
				call.Result = "There is no " + call.Name + " knowledge base for " + division.Name + ".";
				return null;
			}
			DataTable table = NewTable(call.Name, "BMXIEN");
			table.Columns.Add("START (MOS)", typeof(int));
			table.Columns.Add("STOP (MOS)", typeof(int));
			foreach (string column in new[] { "TYPE", "TITLE", "CODE", "ACTIVE" })
				table.Columns.Add(column, typeof(string));
			foreach (XElement item in source.Elements("item"))
				table.Rows.Add(Text(item, "ien"), Int(item, "start"), Int(item, "stop"), Text(item, "type"), Text(item, "title"), Text(item, "code"), Text(item, "active"));
			table.ExtendedProperties["Division"] = division.Ien;
			table.AcceptChanges();
			return table;
		}

		/// <summary>
		/// Writes ACTIVE of each changed row into the item with its BMXIEN, in the division the
		/// table was read for. Nothing is written when a row is added, deleted or unknown.
		/// </summary>
		private bool KnowledgeBaseSave(DataTable table, RpmsUser user)
		{
			XElement source = KnowledgeBase(table.TableName, (string)table.ExtendedProperties["Division"]);
			DataRow[] rows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Unchanged).ToArray();
			if (source == null || rows.Any(r => r.RowState != DataRowState.Modified))
				return false;
			XElement[] items = rows.Select(r => source.Elements("item").FirstOrDefault(i => Text(i, "ien") == Convert.ToString(r["BMXIEN"]))).ToArray();
			if (items.Contains(null))
				return false;
			for (int i = 0; i < rows.Length; i++)
				items[i].SetAttributeValue("active", Convert.ToString(rows[i]["ACTIVE"]));
			return true;
		}
	}
}
