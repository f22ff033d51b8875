/*
 * Site abstraction exposing only an identifier; User.Division returns one.
 */
namespace GalvoZa.BMXNet.Model {
	public interface Site {
		string Ien { get;  }
	}
}
