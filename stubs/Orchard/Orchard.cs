// Stand-in for Orchard CMS 1.x (not the real Orchard): the framework's base types that the module calls.
using System;
using System.Threading;

namespace Orchard {
	// The host registers each IDependency with its interfaces, one instance a request.
	public interface IDependency { }
	public interface IOrchardServices : IDependency { }
	public class OrchardServices : IOrchardServices { }

	public class OrchardException : Exception {
		public OrchardException(Localization.LocalizedString message, Exception innerException) : base(message.Text, innerException) { }
	}
}

namespace Orchard.Localization {
	public class LocalizedString {
		public LocalizedString(string text) { Text = text; }
		public string Text { get; }
	}
}

namespace Orchard.Exceptions {
	public static class ExceptionExtensions {
		// Errors that leave the process unable to go on.
		public static bool IsFatal(this Exception exception) {
			return exception is OutOfMemoryException || exception is StackOverflowException
				|| exception is AccessViolationException || exception is ThreadAbortException;
		}
	}
}
