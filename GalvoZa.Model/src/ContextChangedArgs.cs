/*
 * Event data for Context.Changed, reporting through two independent flags whether the visit, the
 * patient, or both changed.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public class ContextChangedArgs : EventArgs {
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

		/// <summary>
		/// Null until whoever raises the event sets it.
		/// </summary>
		private Context _afterContext;
		public Context AfterContext {
			get { return _afterContext; }
			set { _afterContext = value; }
		}
	}
}
