using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;

namespace Quavarel
{
	/// <summary>
	/// Network time helper; the cached time and delta are shared across threads, so both go through
	/// the lock.
	/// </summary>
	public static class KoTimeTools
	{
		private static object mutex = new object();
		private static DateTime? internetTime = null;
		private static TimeSpan internetDelta = new TimeSpan(0);
		/// <summary>
		/// Set by the caller's thread after starting the worker and cleared by the worker, so it
		/// can briefly read false before the worker has begun.
		/// </summary>
		public static volatile bool isDownloading = false;

		/// <summary>
		/// Rturns the last available Internet time.
		/// </summary>
		public static System.DateTime? InternetTime {
			get {
				lock (mutex) {
					return internetTime;
				}
			}
			private set {
				lock (mutex) {
					internetTime = value;
				}
			}
		}

		/// <summary>
		/// The difference between the internet time and the system DateTime
		/// </summary>
		public static TimeSpan InternetDelta {
			get {
				lock (mutex) {
					return internetDelta;
				}
			}
			private set {
				lock (mutex) {
					internetDelta = value;
				}
			}
		}

		/// <summary>
		/// Returns the current date and time in either real world or game world.
		/// </summary>
		/// <param name="useInternetTime">If set to <c>true</c> use internet time.</param>
		public static DateTime Now(bool useInternetTime)
		{
			// Delta is zero until a download succeeds, so this then falls back to plain local
			// time.
			TimeSpan td = (useInternetTime ? InternetDelta : new TimeSpan(0));
			return DateTime.Now + td;
		}

		/// <summary>
		/// Compares calendar fields only; both values should share the same DateTimeKind or the
		/// same instant can land on different days.
		/// </summary>
		public static bool IsSameDay(DateTime lhs, DateTime rhs)
		{
			return (lhs.Year == rhs.Year && lhs.Month == rhs.Month && lhs.Day == rhs.Day);
		}

		public static void ClearInternetTime()
		{
			InternetTime = null;
			InternetDelta = new TimeSpan(0);
		}

		/// <summary>
		/// Starts a background thread; the callback runs on that thread, not Unity's main thread,
		/// so it must not touch Unity objects.
		/// </summary>
		public static void DownloadInternetTime(int timeout = 3000, Action<DateTime?, string> callback = null)
		{
			Thread timeThread = new System.Threading.Thread (new ParameterizedThreadStart (GetInternetTime));
			var parameters = new KeyValuePair<int, Action<DateTime?, string>>(timeout, callback);
			timeThread.Start (parameters);
			isDownloading = true;
		}

		private static void GetInternetTime(object _parameters)
		{
			KeyValuePair<int, Action<DateTime?, string>> parameters = (KeyValuePair<int, Action<DateTime?, string>>)_parameters;
			string error = null;
			try
			{
				// NTP message size - 16 bytes of the digest (RFC 2030)
				var ntpData = new byte[48];

				//Setting the Leap Indicator, Version Number and Mode values  
				ntpData[0] = 0x23;

				var addresses = Dns.GetHostEntry("time.nist.gov").AddressList;
				// Only the first resolved address is tried, on the standard NTP port.
				var ipEndPoint = new IPEndPoint(addresses[0], 123);  
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);  
				  
				socket.Connect(ipEndPoint);  
				// Timeout is in milliseconds and applies only to the receive, not to the DNS
				// lookup.
				socket.ReceiveTimeout = parameters.Key;
				socket.Send(ntpData);  
				int size = socket.Receive(ntpData);  
				socket.Close();  
				
				if (size >= 44) {
					//Offset to get to the "Transmit Timestamp" field (time at which the reply 
					//departed the server for the client, in 64-bit timestamp format." 
					const byte serverReplyTime = 40;  
					
					//Get the seconds part 
					uint intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);  
					
					//Get the seconds fraction 
					uint fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);  
					
					//Convert From big-endian to little-endian 
					intPart = KoMathTools.SwapEndianness(intPart);  
					fractPart = KoMathTools.SwapEndianness(fractPart);  
					
					// The fraction is a 32-bit binary fraction: 0x80000000 gives 500 ms, so 10 s
					// plus that fraction yields 10500 ms.
					var milliseconds = (intPart * 1000L) + (long)(((ulong)fractPart * 1000) / 0x100000000L);
					
					//**UTC** time  
					InternetTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);

					// Delta is measured against UTC, and Now adds it to local time, which is
					// consistent since the offset between them cancels.
					InternetDelta = InternetTime.Value - DateTime.UtcNow;
				}
				else
				{
					// reset internet time
					InternetTime = null;
					InternetDelta = new TimeSpan(0);
					error = string.Format ("Only recieved {0} bytes. Expected 44", size);
				}
			}
			catch(Exception e)
			{
				// reset internet time
				InternetTime = null;
				InternetDelta = new TimeSpan(0);
				error = e.Message;
			}

			// Cleared before the callback so the callback sees the download as finished.
			isDownloading = false;
			if (parameters.Value != null) {
				parameters.Value(InternetTime, error);
			}
		}
	}
}
