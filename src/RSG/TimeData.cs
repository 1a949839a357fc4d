namespace RSG
{
	/// <summary>
	/// Passed to the WaitUntil and WaitWhile predicates. For example, elapsedUpdates is 3 after
	/// three Update calls since the promise was created.
	/// </summary>
	public struct TimeData
	{
		/// <summary>
		/// The amount of time that has elapsed since the last update occured.
		/// </summary>
		public float elapsedTime;

		/// <summary>
		/// The amount of time that the current update took.
		/// (Unity3D only) The Time.deltaTime is read for this.
		/// </summary>
		public float deltaTime;

		/// <summary>
		/// The amount of elapsed update ticks that have occurred since the
		/// promise was created. This indicator is most useful for determining
		/// how long a promise has waited in a recurring promise.
		/// </summary>
		public int elapsedUpdates;
	}
}
