namespace Connectivity.Request.Runtime.Services
{
	/// <summary>
	/// Exposes an interface for an IRequestRuntimeService.  All IRequestRuntimeService 
	/// implementations must confirm this interface.
	/// </summary>
	public interface IRequestRuntimeService
	{
		/// <summary>
		/// Provides a way to get the service runtime state
		/// </summary>
		RequestServiceRuntimeState State
		{ 
			get; 
		}

		/// <summary>
		/// Provides a way to get a collection of service properties that are exposed to calling request clients
		/// </summary>
		RequestServiceProperty[] Properties
		{
			get;
		}

		/// <summary>
		/// Used to initialize a usable IRequestRuntimeService instance
		/// </summary>
		void Start();

		/// <summary>
		/// Clean up any resources used in IRequestRuntimeService instance
		/// </summary>
		void Stop();
	}
}
