namespace GalvoZa.Model {
	/// <summary>
	/// Read-only user identity, carrying an Ien and a display name.
	/// </summary>
	public interface User {
		string Ien { get;  }
		string Name { get;  }
	}
}
