using System;

namespace RSG
{
	/// <summary>
	/// Represents the state of a promise.
	/// </summary>
	public enum PromiseState
	{
		/// <summary>
		/// The promise has been neither resolved nor rejected yet.
		/// </summary>
		Pending,

		/// <summary>
		/// The promise has been rejected.
		/// </summary>
		Rejected,

		/// <summary>
		/// The promise has been resolved.
		/// </summary>
		Resolved
	}

	/// <summary>
	/// Used to store the callback and a potential promise that needs to be
	/// resolved at a later time.
	/// </summary>
	public struct RejectHandler
	{
		/// <summary>
		/// Called with the exception that rejected the promise.
		/// </summary>
		public Action<Exception> callback;
		public IRejectable rejectable;
	}

	/// <summary>
	/// Used to store the callback and a potential promise that needs to be
	/// resolved at a later time.
	/// </summary>
	public struct ProgressHandler
	{
		/// <summary>
		/// Receives progress values, which range from 0 to 1.
		/// </summary>
		public Action<float> callback;
		public IRejectable rejectable;
	}
}
