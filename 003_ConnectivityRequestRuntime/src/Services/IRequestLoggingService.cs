using System;

namespace Connectivity.Request.Runtime.Services
{
	/// <summary>
	/// Represents a basic logger interface
	/// </summary>
	public interface IRequestLoggingService
	{
		/// <summary>
		/// Logs the given string content
		/// </summary>
		/// <param name="content">the string content to log</param>
		void Write(String content);
	}	
}
