namespace Promises {
	/// <summary>
	/// The side of a promise that settles it.
	/// </summary>
	public class Deferred {
		private readonly Promise promise = new Promise();

		public Promise Promise() {
			return promise;
		}

		public void Resolve() {
			promise.Settle( PromiseState.Resolved, null );
		}

		public void Reject() {
			promise.Settle( PromiseState.Rejected, null );
		}
	}

	/// <summary>
	/// The side of a Promise&lt;T&gt; that settles it, with or without a value.
	/// </summary>
	public class Deferred<T> {
		private readonly Promise<T> promise = new Promise<T>();

		public Promise<T> Promise() {
			return promise;
		}

		public void Resolve() {
			promise.Settle( PromiseState.Resolved, default( T ) );
		}

		public static implicit operator Promise<T>( Deferred<T> deferred ) {
			return deferred.Promise();
		}

		public void Resolve( T value ) {
			promise.Settle( PromiseState.Resolved, value );
		}

		public void Reject() {
			promise.Settle( PromiseState.Rejected, default( T ) );
		}

		public void Reject( T value ) {
			promise.Settle( PromiseState.Rejected, value );
		}
	}
}
