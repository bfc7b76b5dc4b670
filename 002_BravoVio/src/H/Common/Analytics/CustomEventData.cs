using System.Collections.Generic;

namespace H.Common.Analytics {
    public class CustomEventData {
        public string Name { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public string Label { get; }
        public Dictionary<string, object> Parameters { get; }
        public AnalyticsTarget Targets { get; }

        public CustomEventData(string name, string category, string subCategory, string label,
            Dictionary<string, object> parameters, AnalyticsTarget targets) {
            Name = name;
            Category = category;
            SubCategory = subCategory;
            Label = label;
            Parameters = parameters;
            Targets = targets;
        }
    }
}
