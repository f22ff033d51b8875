/*
 * User identity with a division; HasSecurityKeys returns a list of strings.
 */
using System.Collections.Generic;

namespace GalvoZa.BMXNet.Model {
	public interface User {
		string Ien { get;  }
		string Name { get;  }
		string Duz { get;  }
		Site Division { get;  }
		List<string> HasSecurityKeys(string[] keys);
	}
}
