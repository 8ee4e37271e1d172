namespace Connectivity.Request.Runtime.Services
{
	/// <summary>
	/// Only two states; there is no starting or failed state.
	/// </summary>
	public enum RequestServiceRuntimeState
	{
		/// <summary>
		/// IRequestRuntimeService service is started and ready to take requests
		/// </summary>
		Started,

		/// <summary>
		/// IRequestRuntimeService service is stopped and not ready to take request
		/// </summary>
		Stopped		
	}
}
