/*
 * Sets up the autism screening questions view: the constructor names the RPC that base RefreshData
 * sends to the remote session, RefreshData leaves only ACTIVE writable, and UpdateGrid binds Data
 * to a grid with ACTIVE as a checkbox whose edits flag the main window. RefreshData must run
 * before UpdateGrid so Data is filled.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using GalvoZa.BMXNet;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
    public class AutismScreeningQuestionsEditor : Editor
    {
        public AutismScreeningQuestionsEditor()
        {
            BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^B~9~9~9999";
            RpcString = "VEN KB EDIT AUT";
            Title = "Autism Screening Questions";
        }

        public override DataTable RefreshData()
        {
            DataTable table = base.RefreshData();

            // On a failed fetch the base has already cleared HasData and stored DataIssueMessage,
            // so null just passes through.
            if (table != null)
            {
                foreach (DataColumn c in Data.Columns)
                {
                    // Data is the table just returned; locking every other column means users can
                    // only switch questions on or off.
                    c.ReadOnly = !c.ColumnName.Equals("ACTIVE");
                }
            }

            return table;
        }

        public override void UpdateGrid(UltraGrid aGrid)
        {
            aGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            aGrid.DisplayLayout.Override.HeaderStyle = HeaderStyle.Default;
            aGrid.DataSource = Data;


            aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden = true;

            aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width = 75;
            aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width = 75;
            aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width = 250;
            aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width = 350;
            aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width = 75;
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter = new InfraCheckEditorDataFilter();
            aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged += Editor_ValueChanged;
        }

        private void Editor_ValueChanged(Object sender, EventArgs e)
        {
            // Needs MainWindow assigned beforehand; IsDirty is set first so UpdateCues sees the
            // pending change.
            MainWindow.IsDirty = true;
            MainWindow.UpdateCues();
        }
    }
}
