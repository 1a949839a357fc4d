namespace RSG
{
	/// <summary>
	/// A pending promise represents basically the "write side" of a promise. It can
	/// be used to report promise progress and give it a resolution. It is not
	/// exposed to the end user and is only used internally to keep track of the
	/// promise progress.
	/// </summary>
	public interface IPendingPromise : IRejectable
	{
		/// <summary>
		/// The integer identifer associated with this promise.
		///
		/// This identifier is primarily useful for debugging.
		/// </summary>
		int Id { get; }

		/// <summary>
		/// Resolve the promise.
		/// </summary>
		void Resolve();

		/// <summary>
		/// Report progress. A float from 0 to 1.
		///</summary>
		void ReportProgress(float progress);
	}

	/// <summary>
	/// Typed counterpart of IPendingPromise, where Resolve carries the PromisedT value. Only one of
	/// Resolve or Reject may settle it, and progress runs from 0 to 1.
	/// </summary>
	public interface IPendingPromise<PromisedT> : IRejectable
	{
		/// <summary>
		/// The integer identifer associated with this promise. This
		/// identifier is primarily useful for debugging.
		/// </summary>
		int Id { get; }

		/// <summary>
		/// Resolve the promise with a particular value.
		/// </summary>
		void Resolve(PromisedT value);

		/// <summary>
		/// Report progress. A float from 0 to 1.
		/// </summary>
		void ReportProgress(float progress);
	}
}
