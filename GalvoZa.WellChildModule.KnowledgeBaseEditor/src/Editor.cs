using System;
using System.Data;
using Infragistics;
using Infragistics.Win.UltraWinGrid;
using GalvoZa.BMXNet;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
    /**
     * Encapsulates all information necessary to manage a 
     * knowledge base object.
     */


    public abstract class Editor
    {
        /// <summary>
        /// Subclasses set BmxAdoString, RpcString and Title in their constructors. RemoteSession
        /// must be assigned before RefreshData or SaveChanges, and MainWindow before the grid is
        /// edited, since both are used without null checks.
        /// </summary>
        private RemoteSession _remoteSession;

        private DataTable _data;

        private string _bmxAdoString;

        private String _title;
        private bool _hasData;

        // whether this refers to an editor or configurator
        private bool _isEditor = true;

        private KnowledgeBaseEditorWindow _mainWindow;

        /// <summary>
        /// Starts empty rather than null, so it can be shown before any load.
        /// </summary>
        private String _dataIssueMessage = "";

        private String _rpcString;
        

        public Editor()
        {
        }

        /// <summary>
        /// The remote session used to get/put data from/to this KB Object.
        /// </summary>
        public RemoteSession RemoteSession
        {
            get { return _remoteSession; }
            set { _remoteSession = value; }
        }

        public virtual bool SaveChanges()
        {
            return RemoteSession.SaveChanges(Data);
        }

        public virtual bool HasChanges()
        {
            // Data must already be loaded; when Data is null this throws.
            return Data.GetChanges() != null;
        }

        /// <summary>
        /// Whether this Uses RPC Editing (and therefore needs a site param)
        /// or not.
        /// </summary>
        public bool IsEditor
        {
            get { return _isEditor; }
            set { _isEditor = value; }
        }

        public bool HasData
        {
            get { return _hasData; }
            set { _hasData = value; }
        }

        public String DataIssueMessage
        {
            get { return _dataIssueMessage; }
            set { _dataIssueMessage = value; }
        }

        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public abstract void UpdateGrid(UltraGrid aGrid);

        /// <summary>
        /// Retrieves a DataTable from the remote session and stores
        /// it in this object.
        /// 
        /// If it fails, returns null and HasData will
        /// return false.
        /// </summary>
        public virtual DataTable RefreshData()
        {
            // When the call fails, Data is null, HasData is false and the session's RpcResult is
            // kept for display. On success the message is not cleared, so an earlier failure
            // message remains.
            Data = RemoteSession.TableFromRPC(RpcString, "", "VEN RPC");
            HasData = Data != null;
            if (!HasData) {
                DataIssueMessage = RemoteSession.RpcResult;
            }
            return Data;
        }

        public override string ToString()
        {
            // The selection dialog's list box shows this text for each editor.
            return Title;
        }


        public KnowledgeBaseEditorWindow MainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        public string BmxAdoString
        {
            get { return _bmxAdoString; }
            set { _bmxAdoString = value; }
        }

        public string RpcString
        {
            get { return _rpcString; }
            set { _rpcString = value; }
        }

        public DataTable Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
