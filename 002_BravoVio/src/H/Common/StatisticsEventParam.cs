/*
 * A serialisable pair of a name and an integer value, kept in a list by StatisticsSaveData.
 */
using System;
using UnityEngine;

namespace H.Common {
    [Serializable]
    public struct StatisticsEventParam {
        [SerializeField] public string paramName;
        [SerializeField] public int paramValue;

        public StatisticsEventParam(string name, int value) {
            paramName = name;
            paramValue = value;
        }
    }
}
