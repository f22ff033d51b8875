/*
 * Marks objects that are handed a Session through a write-only property.
 */
namespace GalvoZa.BMXNet.Model {
	public interface ModelConsumer {
		Session Session { set; }
	}
}
