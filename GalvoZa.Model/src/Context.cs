/*
 * A read-only view of a current patient and visit, with events that carry ContextChangingArgs and
 * ContextChangedArgs.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public interface Context {
		event EventHandler<ContextChangedArgs> Changed;
		event EventHandler<ContextChangingArgs> Changing;
		Patient Patient { get;  }
		Visit Visit { get;  }
		bool HasPatient { get;  }
		bool HasVisit { get;  }
		bool HasUnlockedVisit { get;  }
	}
}
