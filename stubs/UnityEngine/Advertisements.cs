// Plain stand-in for Unity's ads package. Not an ad service: an advert is always ready, each one
// shown is recorded, and its result is the host's choice (Finished by default).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static readonly List<string> Shown = new List<string>();
		public static ShowResult NextResult { get; set; }

		public static bool IsReady() => true;
		public static bool IsReady(string placementId) => true;

		public static void Show() { Show("video", null); }

		public static void Show(string placementId, ShowOptions options)
		{
			Shown.Add(placementId);
			options?.resultCallback?.Invoke(NextResult);
		}

		internal static void Reset()
		{
			Shown.Clear();
			NextResult = ShowResult.Finished;
		}
	}
}
