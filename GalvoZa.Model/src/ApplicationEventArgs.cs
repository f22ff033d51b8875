/*
 * Event data for Session.ApplicationEvent: an event type name and a stub string, each an unchecked
 * property.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public class ApplicationEventArgs : EventArgs {
		private string _eventType;
		public string EventType {
			get { return _eventType; }
			set { _eventType = value; }
		}

		private string _stub;
		public string Stub {
			get { return _stub;  }
			set { _stub = value;  }
		}
	}
}
