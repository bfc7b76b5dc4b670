namespace H.Common.Ads {
    public enum AdsResult {
        Finished,
        Failed
    }
}
