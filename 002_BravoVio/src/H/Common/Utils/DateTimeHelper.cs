/*
 * Converts second counts from Epoch into DateTime values and reads the current local time as ticks
 * or seconds.
 */
using Facebook.Unity;
using System;
using UnityEngine;

namespace H.Common.Utils {
    public static class DateTimeHelper {
        static DateTime Epoch {
            get {
                return new DateTime(1970, 1, 1);
            }
        }

        public static DateTime GetDate(long timestampSeconds) {
            // For example, 90 gives Epoch plus one minute and thirty seconds; the Kind of Epoch is
            // Unspecified.
            return Epoch.AddSeconds(timestampSeconds);
        }

        public static long TimestampTicks() {
            return DateTime.Now.Ticks;
        }

        public static long TimestampSeconds() {
            // Relies on a TotalSeconds extension on DateTime brought in by the Facebook.Unity
            // import.
            return DateTime.Now.TotalSeconds();
        }
    }
}
