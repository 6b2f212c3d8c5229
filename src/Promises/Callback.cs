/*
 * Stores a delegate together with the condition it is tied to and whether its return value counts,
 * so a promise can keep callbacks and later pick which ones to run.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Promises {
	/// <summary>
	/// An internal class containing information necessary to track what callback needs to be fired later.
	/// </summary>
	class Callback {
		/// <summary>
		/// Creates a new callback with the specified condition, delegate, and return type status.
		/// </summary>
		public Callback( Delegate del, Condition cond, bool returnValue ) {
			// The three values are stored as given, with no null check on the delegate, and
			// nothing in this class changes them after construction.
			this.Del = del;
			this.Cond = cond;
			this.IsReturnValue = returnValue;
		}

		/// <summary>
		/// True if the callback has a return value that must be counted in PromiseX calls.
		/// </summary>
		public bool IsReturnValue { get; private set; }

		/// <summary>
		/// The delegate to execute for the callback.
		/// </summary>
		public Delegate Del { get; private set; }

		/// <summary>
		/// The condition under which to execute the callback.
		/// </summary>
		public Condition Cond { get; private set; }

		/// <summary>
		/// Represents the condition under which to execute the callback.
		/// </summary>
		public enum Condition {
			Always,
			Success,
			Fail
		}
	}
}
