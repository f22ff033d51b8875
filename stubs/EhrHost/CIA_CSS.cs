// Stands in for the EHR host's COM types CIA_CSS.CSS_ServerClass and CIA_CSS.ICSS_SessionEvents.
// The host program is one process with one session: every CSS_ServerClass hands out the same
// Session, a GalvoZa.BMXNet.WinForm.WinFramework on which the host sets the current patient and
// encounter (ChangePatient/ChangeVisit) and which GalvoZa.BMXNet.EHR.EhrFramework.On joins.
using GalvoZa.BMXNet.WinForm;

namespace CIA_CSS
{
	public class CSS_ServerClass
	{
		private static object _session;

		public CSS_ServerClass()
		{
		}

		public object Session
		{
			get
			{
				if (_session == null)
					_session = WinFramework.CreateWithNetworkBroker(true);
				return _session;
			}
		}
	}

	/// <summary>The host's session callbacks to its controls.</summary>
	public interface ICSS_SessionEvents
	{
		void EventCallback(string anEvent, string aStub);
		void RPCCallback(int Handle, string Data);
		void RPCCallbackError(int Handle, int ErrorCode, string ErrorText);
	}
}
