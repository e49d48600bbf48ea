using System;

using UnityEngine;

/// <summary>
/// Sends the crash reports the engine kept from earlier runs to the server, each removed once the server has it.
/// </summary>
public static class CrashReportManager
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static void ReportCrashes()
	{
		foreach (CrashReport report in CrashReport.reports)
		{
			CrashReportManager.Send(report);
		}
	}

	private static void Send(CrashReport report)
	{
		long crashDateUnixTime = (long)(report.time.ToUniversalTime() - CrashReportManager.EPOCH).TotalMilliseconds;

		ServiceManager.CallCrashReportService(delegate(IServiceRequest request, IServiceResponse response, object responseData, object customData)
		{
			report.Remove();
		}, report.text, crashDateUnixTime);
	}
}
