/*
 * Event data for Context.Changing, with the same two flags plus a before-context.
 */
namespace GalvoZa.BMXNet.Model {
	/// <summary>
	/// Inherits a settable Cancel flag from CancelEventArgs for handlers to set.
	/// </summary>
	public class ContextChangingArgs : System.ComponentModel.CancelEventArgs {
		private bool _isVisitChange;
		public bool IsVisitChange {
			get { return _isVisitChange; }
			set { _isVisitChange = value; }
		}

		private bool _isPatientChange;
		public bool IsPatientChange {
			get { return _isPatientChange; }
			set { _isPatientChange = value; }
		}

		private Context _beforeContext;
		public Context BeforeContext {
			get { return _beforeContext;  }
			set { _beforeContext = value; }
		}
	}
}
