/*
 * Visit data with lock, stub and appointment flags; its DateTime, unlike Patient dates, is
 * non-nullable.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public interface Visit {
		string Ien { get;  }
		string ProviderName { get;  }
		string LocationName { get;  }
		DateTime DateTime { get;  }
		bool IsLocked { get;  }
		bool IsStub { get;  }
		bool IsFutureAppointment { get;  }
		bool Create();
	}
}
