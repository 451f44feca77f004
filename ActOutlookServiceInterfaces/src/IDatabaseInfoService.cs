/*
 * Lists database field names, exposes the current database as name/value pairs, and builds
 * IDatabaseInfo objects from such pairs.
 */
using System;
using System.Collections.Generic;

namespace Act.Outlook.Service.Interfaces
{
	public interface IDatabaseInfoService : IDisposable
	{
		IList<string> DatabaseInfoNames { get; }
		IDatabaseInfo CreateIDatabaseInfo(IDictionary<string, string> DatabaseInfoNameValuePairs);
		IDictionary<string, string> CurrentDatabaseInformation { get; }
	}
}
