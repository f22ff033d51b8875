/*
 * Placeholder entry showing the selection prompt: it never reports changes, its save always
 * succeeds, and it leaves the grid untouched.
 */
using System;
using Infragistics.Win.UltraWinGrid;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class NoEditor : Editor
	{
		public NoEditor()
			: base()
		{
			Title = "[Select Editor...]";
			IsEditor = false;
		}

		override public Boolean SaveChanges()
		{
			return true;
		}

		override public Boolean HasChanges()
		{
			return false;
		}

		override public void UpdateGrid(UltraGrid aGrid)
		{
			// Don't do anything
		}
	}
}
