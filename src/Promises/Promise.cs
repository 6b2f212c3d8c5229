using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Promises {
	/// <summary>
	/// The state of a promise: still waiting, resolved or rejected.
	/// </summary>
	public enum PromiseState {
		Pending,
		Resolved,
		Rejected
	}

	/// <summary>
	/// A value that arrives later: Done callbacks run on Resolve, Fail callbacks on Reject, Always on
	/// both. A callback added after the promise settled runs at once.
	/// </summary>
	public class Promise {
		private readonly List<Callback> callbacks = new List<Callback>();

		protected object value;

		public PromiseState State { get; private set; }

		public Promise Done( Action callback ) {
			Add( callback, Callback.Condition.Success );
			return this;
		}

		public Promise Fail( Action callback ) {
			Add( callback, Callback.Condition.Fail );
			return this;
		}

		public Promise Always( Action callback ) {
			Add( callback, Callback.Condition.Always );
			return this;
		}

		private protected void Add( Delegate del, Callback.Condition cond ) {
			var callback = new Callback( del, cond, false );
			if ( State == PromiseState.Pending )
				callbacks.Add( callback );
			else
				Fire( callback );
		}

		/// <summary>
		/// Settles the promise once; a second Resolve or Reject is ignored.
		/// </summary>
		internal void Settle( PromiseState state, object result ) {
			if ( State != PromiseState.Pending )
				return;
			State = state;
			value = result;
			var pending = new List<Callback>( callbacks );
			callbacks.Clear();
			foreach ( var callback in pending )
				Fire( callback );
		}

		private void Fire( Callback callback ) {
			if ( callback.Cond == Callback.Condition.Success && State != PromiseState.Resolved )
				return;
			if ( callback.Cond == Callback.Condition.Fail && State != PromiseState.Rejected )
				return;
			try {
				if ( callback.Del.Method.GetParameters().Length == 0 )
					callback.Del.DynamicInvoke();
				else
					callback.Del.DynamicInvoke( value );
			}
			catch ( TargetInvocationException e ) {
				ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
			}
		}
	}

	/// <summary>
	/// A promise whose Resolve and Reject hand a value of type T to the callbacks.
	/// </summary>
	public class Promise<T> : Promise {
		public Promise<T> Done( Action<T> callback ) {
			Add( callback, Callback.Condition.Success );
			return this;
		}

		public new Promise<T> Done( Action callback ) {
			Add( callback, Callback.Condition.Success );
			return this;
		}

		public Promise<T> Fail( Action<T> callback ) {
			Add( callback, Callback.Condition.Fail );
			return this;
		}

		public new Promise<T> Fail( Action callback ) {
			Add( callback, Callback.Condition.Fail );
			return this;
		}

		public new Promise<T> Always( Action callback ) {
			Add( callback, Callback.Condition.Always );
			return this;
		}
	}
}
