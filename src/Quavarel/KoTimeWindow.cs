/*
 * Describes an availability window that can repeat: startDate and endDate bound it, period repeats
 * it every given number of days, and duration sets how many days each repetition lasts. IsActive
 * combines these with the isUsablable flag and, when requiresInternet is set, with the connection
 * check of the KoAssetLoader singleton's downloader. GetCurrentPeriodStart and GetCurrentPeriodEnd
 * find the repetition around a given time, and TimeRemaining measures from that time to the end.
 */
using System;

using PrideLin;


namespace Quavarel
{
	public class KoTimeWindow
	{
		public string id;

		public bool requiresInternet;

		public bool isUsablable;

		public DateTime? startDate;

		public DateTime? endDate;

		/// <summary>
		/// This is the length of each repetition in days; zero means endDate is used instead.
		/// </summary>
		public int duration;

		/// <summary>
		/// This is the repeat interval in days; zero or less means the window does not repeat.
		/// </summary>
		public int period;

		public KoTimeWindow ()
		{
		}

		public DateTime GetCurrentPeriodStart(DateTime now)
		{
			// DateTime.MinValue is returned when there is no startDate.
			DateTime currentPeriodStart = new DateTime ();
			if (startDate.HasValue) {
				DateTime tmpStart = startDate.Value;
				TimeSpan periodAsTimeSpan = new TimeSpan (period, 0, 0, 0);
				// The start steps forward one period at a time: with a start at day 0, period 7
				// and now at day 16, it moves to day 7 and then day 14, and stops because 21 is
				// not before 16.
				while (tmpStart + periodAsTimeSpan < now && period > 0) {
					tmpStart += periodAsTimeSpan;
				}
				currentPeriodStart = tmpStart;
			}
			return currentPeriodStart;
		}

		public DateTime GetCurrentPeriodEnd(DateTime now)
		{
			// endDate wins when duration is zero. Otherwise the period start plus duration is
			// used, so day 14 with duration 2 ends at day 16. endDate is only a fallback without
			// startDate, and MinValue is returned last.
			if (duration == 0 && endDate.HasValue) {
				//Duration is ignored if it's equal to zero
				return endDate.Value;
			} else
			if (startDate.HasValue && duration != 0) {
				//Overriden start date with duration
				return GetCurrentPeriodStart(now) + new TimeSpan(duration, 0, 0, 0);
			} else 
			if (endDate.HasValue)
			{
				return endDate.Value;
			}
			return new DateTime();
		}

		public bool IsActive(DateTime now)
		{
			bool active = false;
			if (isUsablable) {
				if (!startDate.HasValue || now >= startDate.Value) {
					if (!endDate.HasValue || now < endDate.Value) {
						if (period > 0) {
							DateTime currentPeriodStart = GetCurrentPeriodStart (now);
							DateTime currentPeriodEnd = GetCurrentPeriodEnd (now);
							// The period end is inclusive here, while the overall endDate check
							// above is exclusive.
							active = (now >= currentPeriodStart && now <= currentPeriodEnd);
						} else {
							active = true;
						}
					}
				}
			}
			var assetLoader = KoSingletonPrefab<KoAssetLoader>.Instance;
			// The connection is checked on every call, even when the window is inactive or
			// requiresInternet is false.
			var checkInternet = assetLoader.downloader.IsConnectionAvailable();
			return active && (!requiresInternet || checkInternet);
		}

		public TimeSpan TimeRemaining(DateTime now)
		{
			return GetCurrentPeriodEnd (now) - now;
		}

	}
}
