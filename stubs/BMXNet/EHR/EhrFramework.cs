// Stand-in for the broker's EHR framework: joins a control hosted in the EHR host program to a
// signed-in session. There is no login dialog in the host: the host session object should be one
// WinFramework (made with WinFramework.CreateWithNetworkBroker(true)) that the host shares, sets
// the patient and visit on (ChangePatient/ChangeVisit) and passes here; if nobody is signed in on
// it, it is signed in as the site data file's default user (default="true") in that user's
// division (or first division). Any other session object gets one such framework of its own.
using System.Runtime.CompilerServices;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;

namespace GalvoZa.BMXNet.EHR
{
	/// <summary>Implemented by the host's event sink (the EHR control); declares nothing.</summary>
	public interface IEhrEvents
	{
	}

	/// <summary>Implemented by the EHR control; declares nothing.</summary>
	public interface IEhrComponent
	{
	}

	public class EhrFramework
	{
		private static readonly ConditionalWeakTable<object, WinFramework> _hostFrameworks = new ConditionalWeakTable<object, WinFramework>();
		private readonly WinFramework _framework;
		private bool _closed;

		private EhrFramework(WinFramework framework)
		{
			_framework = framework;
		}

		public static EhrFramework On(object session, object component, object events)
		{
			WinFramework framework = session as WinFramework;
			if (framework == null && session != null)
				framework = _hostFrameworks.GetValue(session, s => WinFramework.CreateWithNetworkBroker(true));
			if (framework == null)
				framework = WinFramework.CreateWithNetworkBroker(true);
			if (!framework.IsSignedIn)
				framework.SignIn(framework.Server.DefaultUser());
			return new EhrFramework(framework);
		}

		public LocalSession LocalSession { get { return _closed ? null : _framework.LocalSession; } }
		public RemoteSession RemoteSession { get { return _closed ? null : _framework.PrimaryRemoteSession; } }

		/// <summary>Hands the sessions to a LocalConsumer and/or RemoteSessionConsumer.</summary>
		public void AttachTo(object consumer)
		{
			LocalConsumer local = consumer as LocalConsumer;
			if (local != null)
				local.LocalSession = LocalSession;
			RemoteSessionConsumer remote = consumer as RemoteSessionConsumer;
			if (remote != null)
				remote.RemoteSession = RemoteSession;
		}

		/// <summary>A host event: raises ApplicationEvent when its name is subscribed.</summary>
		public void IncomingEventCallback(string anEvent, string aStub)
		{
			if (!_closed)
				((LocalEventServices)_framework.LocalSession.EventServices).TriggerEvent(anEvent, aStub);
		}

		public void Close()
		{
			_closed = true;
		}
	}
}
