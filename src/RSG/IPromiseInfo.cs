namespace RSG
{
	/// <summary>
	/// Exposes only Id and Name; nothing here can settle or change the promise.
	/// </summary>
	public interface IPromiseInfo
	{
		/// <summary>
		/// Every promise gets a self-incrementing integer identifier. Promsies
		/// cannot share identifiers.
		/// </summary>
		int Id { get; }

		/// <summary>
		/// The promise's name defaults to "Promise #n", but can be changed by
		/// calling MyPromise.WithName("New name");
		/// </summary>
		string Name { get; }
	}
}
