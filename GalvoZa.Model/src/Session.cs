/*
 * Session entry point exposing context and user, named-event subscription and firing, refresh
 * requests, and logging.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public interface Session {
		Context Context { get; }
		User User { get; }

		void Subscribe(string anEventName);
		bool HasSubscribers(string anEventName);
		void Unsubscribe(string anEventName);
		event EventHandler<ApplicationEventArgs> ApplicationEvent;
		void FireLocalEvent(string anEventName, string someDetails);
		void FireRemoteEvent(string anEventName, string someDetails);

		event EventHandler RefreshRequested;

		void Log(string aClass, string aCategory, params string[] lines);
		/// <summary>
		/// Same as the overload above but also takes an exception; lines may be empty.
		/// </summary>
		void Log(string aClass, string aCategory, Exception anException, params string[] lines);
	}
}
