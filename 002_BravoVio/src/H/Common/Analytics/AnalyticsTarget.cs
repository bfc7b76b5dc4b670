using System;

namespace H.Common.Analytics {
    [Flags]
    public enum AnalyticsTarget {
        AppsFlyer = 1,
        Firebase = 2,
        HBI = 4
    }
}
