using System.Runtime.CompilerServices;

// The tests drive the (internal) chart classes directly.
[assembly: InternalsVisibleTo("WellChild.Tests")]
