/*
 * Finds today's date by asking a daytime server over TCP when timeServer is set, and uses the
 * local UTC clock otherwise or on any failure. GetNISTDate does the connect, read and parse, and
 * GetToday wraps it with the fallback. GetDateFromSeed turns a yyyyMMdd seed back into a date.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

namespace NowhereProphet
{
    public static class TimeCheck
    {
        // Host of a daytime server (RFC 867, NIST format, port 13), e.g. "time.nist.gov". None by default: no network call is made.
        public static string timeServer = null;
        public static int timeoutMilliseconds = 3000;

        public static DateTime GetToday()
        {
            DateTime date;
            if (GetNISTDate(out date))
                return date;

            return DateTime.UtcNow;
        }

        // Daily seeds are the date written as yyyyMMdd (see Config.DailyRandomSeed).
        public static DateTime GetDateFromSeed(int seed)
        {
            return DateTime.ParseExact(seed.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static bool GetNISTDate(out DateTime date)
        {
            // Set before any early return, so callers get the local UTC time whenever false comes
            // back.
            date = DateTime.UtcNow;

            if (string.IsNullOrEmpty(timeServer))
                return false;

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Wait gives up after the timeout, and the using block disposes the client on
                    // this early return.
                    if (!client.ConnectAsync(timeServer, 13).Wait(timeoutMilliseconds))
                        return false;

                    NetworkStream stream = client.GetStream();
                    // Bounds each blocking read, so a server that keeps the connection open cannot
                    // stall ReadToEnd indefinitely.
                    stream.ReadTimeout = timeoutMilliseconds;
                    string response = new StreamReader(stream).ReadToEnd();

                    // "JJJJJ YR-MO-DA HH:MM:SS TT L H msADV UTC(NIST) *"
                    string[] parts = response.Trim().Split(' ');
                    if (parts.Length < 3)
                        return false;

                    DateTime serverDate;
                    // Joins the date and time fields into one string, parsed as UTC with a
                    // two-digit year.
                    if (!DateTime.TryParseExact(parts[1] + " " + parts[2], "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out serverDate))
                        return false;

                    date = serverDate;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception, including socket errors surfaced by Wait, is logged as a warning
                // and treated as no server date.
                Debug.LogWarning("[TimeCheck] Could not get the time from " + timeServer + ": " + e.Message);
                return false;
            }
        }
    }
}
