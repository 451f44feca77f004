using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface IErrorMessageHandlerService
	{
		/// <summary>
		/// Chooses the message for a failure; continueToProcess reports whether the caller keeps
		/// processing, based on the failure count and first failure time.
		/// </summary>
		string ProcessErrorEvent(Exception e, int currentFailureCount, DateTime firstDateTimeForError, out bool continueToProcess);
	}
}
