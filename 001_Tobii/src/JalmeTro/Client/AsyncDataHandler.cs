namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// Receives the result of an asynchronous operation.
	/// </summary>
	public delegate void AsyncDataHandler(AsyncData asyncData);
}
