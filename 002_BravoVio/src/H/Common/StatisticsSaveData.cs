/*
 * Stores player statistics: a session count, an ID type, a game flag and named integer counters.
 * Changes made through IDType, Sessions, AddEventParam and IncrementEventParam save at once
 * through HCommon.Save.SaveStatistics. MergeSave combines this copy with another.
 * BuildParametersDictionary turns the ID type and the counters into analytics parameters.
 */
using System;
using System.Collections.Generic;
using H.Common.Analytics;
using UnityEngine;

namespace H.Common {
    [Serializable]
    public class StatisticsSaveData : AbstractSaveData {
        [SerializeField] private string idType = string.Empty;
        /// <summary>
        /// A new save starts with one session.
        /// </summary>
        [SerializeField] private int sessions = 1;
        [SerializeField] private bool isGame;
        /// <summary>
        /// Each name appears at most once, because both writers replace an existing entry instead
        /// of adding a second one.
        /// </summary>
        [SerializeField] internal List<StatisticsEventParam> eventParams = new List<StatisticsEventParam>();

        public string IDType {
            get { return idType; }
            set {
                idType = value;
                SaveLocally();
            }
        }

        public int Sessions {
            get { return sessions; }
            set {
                sessions = value;
                SaveLocally();
            }
        }
        
        public void AddEventParam(string paramName, int paramValue) {
            int paramIndex = HasEventParam(paramName);
            if (paramIndex != -1) {
                // The element is a struct, so the whole entry is replaced; changing a copy
                // returned by the list would not change the list.
                eventParams[paramIndex] = new StatisticsEventParam(paramName, paramValue);
            }
            else {
                eventParams.Add(new StatisticsEventParam(paramName, paramValue));
            }

            SaveLocally();
        }

        public void IncrementEventParam(string paramName) {
            int paramIndex = HasEventParam(paramName);
            if (paramIndex != -1) {
                // A missing counter starts at 1; an existing value of 3 becomes 4.
                eventParams[paramIndex] = new StatisticsEventParam(paramName, eventParams[paramIndex].paramValue + 1);
            }
            else {
                eventParams.Add(new StatisticsEventParam(paramName, 1));
            }

            SaveLocally();
        }

        public object GetParamIfExist(string paramName) {
            int paramIndex = HasEventParam(paramName);
            if (paramIndex != -1) {
                // Returns the value boxed as an int, or null when the name is absent.
                return eventParams[paramIndex].paramValue;
            }

            return null;
        }

        /// <summary>
        /// A linear search that returns the first index with that name, or -1.
        /// </summary>
        private int HasEventParam(string paramName) {
            for (int i = 0; i < eventParams.Count; i++) {
                if (eventParams[i].paramName == paramName) {
                    return i;
                }
            }

            return -1;
        }


        public override bool IsLocal => false;

        public Dictionary<string, object> BuildParametersDictionary() {
            var dictionary = new Dictionary<string, object>();
            // An empty ID type is left out of the dictionary.
            if (!string.IsNullOrEmpty(idType))
                dictionary.Add(AnalyticsConst.PARAM_ID_TYPE, idType);

            foreach (var item in eventParams) {
                dictionary.Add(item.paramName, item.paramValue);
            }

            return dictionary;
        }

        public bool IsGame {
            get { return isGame; }
            // Unlike the other setters, this one does not save.
            set {
                isGame = value;
            }
        }

        /// <summary>
        /// Keeps the higher session count. A Facebook id is never replaced, and an incoming
        /// Facebook id wins. Unless the current type is online, any non-offline, non-empty incoming
        /// type replaces it, e.g. offline merged with online gives online. Fields are assigned directly,
        /// so merging does not save; eventParams and isGame are left untouched.
        /// </summary>
        public override void MergeSave(AbstractSaveData mergeWith) {
            var with = mergeWith as StatisticsSaveData;

            // The higher count wins: 5 merged with 7 gives 7.
            sessions = sessions >= with.Sessions ? sessions : with.Sessions;
            if (idType != AnalyticsConst.VALUE_FACEBOOK_ID) {
                idType = with.IDType == AnalyticsConst.VALUE_FACEBOOK_ID ? AnalyticsConst.VALUE_FACEBOOK_ID : idType;
                if (idType != AnalyticsConst.VALUE_ONLINE_ID) {
                    idType = with.IDType != AnalyticsConst.VALUE_OFFLINE_ID && !string.IsNullOrEmpty(with.IDType) ? with.IDType : idType;
                }
            }
        }

        public override void SaveLocally() {
            HCommon.Save.SaveStatistics(this);
        }
    }
}
