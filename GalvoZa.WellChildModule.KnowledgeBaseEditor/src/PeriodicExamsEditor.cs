/*
 * Same pattern as the education topics editor, but loads its rows from a different BmxAdoString
 * and uses a different RpcString. Only ACTIVE stays writable, and it appears as a check box mapped
 * to YES/NO. Toggling it marks the main window dirty. RefreshData must fill Data before UpdateGrid
 * binds and sizes the columns.
 */
using System;
using System.Data;
using Infragistics.Win.UltraWinGrid;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class PeriodicExamsEditor : Editor
	{
		public PeriodicExamsEditor()
			: base()
		{
			// Passed unchanged to the base Editor; only its trailing fields differ from the
			// patient education string.
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^B~27~30~9999";
			RpcString = "VEN KB EDIT EXAM";
			Title = "Periodic Exams";
		}

		public override DataTable RefreshData()
		{
			DataTable tData = base.RefreshData();
			// With no table loaded, the read-only pass is skipped and null goes back to the
			// caller.
			if (tData == null) return null;

			foreach (DataColumn tColumn in Data.Columns)
			{
				// Set all of the columns to read-only excepting our desired ACTIVE
				tColumn.ReadOnly = !tColumn.ColumnName.Equals("ACTIVE");
			}
			return tData;
		}

		public override void UpdateGrid(UltraGrid aGrid)
		{
			aGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			aGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Default;
			aGrid.DataSource = Data;
			// Every column name below must be present in Data.
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden = true;

			// This hard-codes the layout of the columns, as it shouldn't change often.
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width = 250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width = 350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            // Converts between the stored YES/NO text and the check box state in both directions.
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter = new InfraCheckEditorDataFilter();
            // Subscribes again on every UpdateGrid call, so repeated calls run the handler more
            // than once per change.
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged += new EventHandler(Editor_ValueChanged);
		}
        /// <summary>
        /// Sets the dirty flag and refreshes the window's cues so the unsaved change shows.
        /// </summary>
        private void Editor_ValueChanged(object sender, EventArgs e)
        {
            MainWindow.IsDirty = true;
            MainWindow.UpdateCues();
        }
	}
}
