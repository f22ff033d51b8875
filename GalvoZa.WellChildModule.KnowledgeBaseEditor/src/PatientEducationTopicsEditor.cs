/*
 * Edits a table that the base Editor loads from BmxAdoString, with ACTIVE as the only writable
 * column. UpdateGrid binds the grid to Data and looks columns up by name, so it needs RefreshData
 * to have loaded the table first. ACTIVE shows as a check box whose YES/NO values go through
 * InfraCheckEditorDataFilter. Any toggle marks the main window dirty.
 */
using System;
using System.Data;
using Infragistics.Win.UltraWinGrid;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class PatientEducationTopicsEditor : Editor
	{
		public PatientEducationTopicsEditor()
			: base()
		{
			// Passed unchanged to the base Editor; it shares its leading fields with
			// PeriodicExamsEditor's string.
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^AC~CH~CHZ~9999~~";
			RpcString = "VEN KB EDIT PTED";
			Title = "Patient Education Topics";
		}

		public override DataTable RefreshData()
		{
			DataTable tData = base.RefreshData();
			// A null from the base means nothing was loaded, so the columns are left as they are.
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
			// Each named column must exist in the loaded table for these lookups to work.
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden = true;

			// This hard-codes the layout of the columns, as it shouldn't change often.
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width = 250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width = 350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            // Without the filter, the check box would get the raw YES/NO text instead of a
            // CheckState.
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter = new InfraCheckEditorDataFilter();
            // Each UpdateGrid call adds one more subscription. Repeats only redo the same flag set
            // and cue refresh.
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged += new EventHandler(Editor_ValueChanged);
		}
        /// <summary>
        /// Runs on every check box change, before any save.
        /// </summary>
        private void Editor_ValueChanged(object sender, EventArgs e)
        {
            MainWindow.IsDirty = true;
            MainWindow.UpdateCues();
        }

	}
}
