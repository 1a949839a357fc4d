using System;
namespace RSG
{
	// IPromiseTimer is responsible for managing events based on time. Its
	// primary use is for creating promises that resolve after a specified amount
	// of time.
	//
	// IPromiseTimer must be manually updated by the end user by calling its
	// Update() method.
	public interface IPromiseTimer
	{
		/// <summary>
		/// Returns a promise that will be resolved in specified amount of seconds.
		/// </summary>
		IPromise WaitFor(float seconds);

		/// <summary>
		/// Returns a promise that may resolve now or sometime in the future based
		/// on the evalution of the provided predicate function.
		///
		/// If the predicate returns true, the promise will be resolved.
		/// If the predicate throws an exception, the promise will be rejected
		/// with the exception.
		/// If the predicate returns false, the promise will be called again after
		/// some duration has passed.
		/// </summary>
		IPromise WaitUntil(Func<TimeData, bool> predicate);

		/// <summary>
		/// Returns a promise that may resolve now or sometime in the future based
		/// on the evalution of the provided predicate function.
		///
		/// If the predicate returns false, the promise will be resolved.
		/// If the predicate throws an exception, the promise will be rejected
		/// with the exception.
		/// If the predicate returns true, the promise will be called again after
		/// some duration has passed.
		/// </summary>
		IPromise WaitWhile(Func<TimeData, bool> predicate);

		/// <summary>
		/// In typical usage, the promise timer will be updated by calling
		/// MyPromiseTimer.Update(), from a Unity3D MonoBehaviour's Update()
		/// method.
		/// </summary>
		///
		/// <param name="deltaTime">Since the last time Update() was called.</param>
		void Update(float deltaTime);

		/// <summary>
		/// Cancel a promise. It's only possible to cancel promises created by
		/// this class (IPromiseTimer) and promises that are waiting for a resolution
		/// (Not resolved or rejected yet). Otherwise, the function has no effect.
		/// </summary>
		/// <returns>Returns True if the provided promise is pending.</returns>
		/// <param name="promise">Promise to be cancelled.</param>
		bool Cancel(IPromise promise);
	}
}
