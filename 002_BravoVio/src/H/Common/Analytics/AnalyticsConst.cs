namespace H.Common.Analytics {
    public static class AnalyticsConst {
        public const string PARAM_AGE_RANGE = "age_range";
        public const string PARAM_ID_TYPE = "id_type";
        public const string PARAM_EVENT_NAME = "event_name";
        public const string PARAM_CATEGORY = "category";
        public const string PARAM_SUB_CATEGORY = "sub_category";
        public const string PARAM_LABEL = "label";

        public const string VALUE_FACEBOOK_ID = "facebook_id";
        public const string VALUE_ONLINE_ID = "online_id";
        public const string VALUE_OFFLINE_ID = "offline_id";
        public const string VALUE_MENU = "menu";
        public const string VALUE_OPTIONS = "options";
        public const string VALUE_FACEBOOK = "facebook";
    }
}
