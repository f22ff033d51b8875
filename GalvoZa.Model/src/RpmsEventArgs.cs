/*
 * Event data pairing an event type name with a free-form details string, both unchecked
 * properties.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public class RpmsEventArgs : EventArgs {
		private string _eventType;
		public string EventType {
			get { return _eventType; }
			set { _eventType = value; }
		}

		private string _details;
		public string Details {
			get { return _details; }
			set { _details = value; }
		}
	}
}
