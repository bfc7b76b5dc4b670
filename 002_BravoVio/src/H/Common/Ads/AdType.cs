namespace H.Common.Ads {
    public enum AdType {
        Death,
        Restart,
        Rewarded,
        Currency
    }
}
