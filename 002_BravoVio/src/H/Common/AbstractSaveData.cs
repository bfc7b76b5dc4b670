using System;

namespace H.Common {
    [Serializable]
    public abstract class AbstractSaveData {
        public abstract bool IsLocal { get; }

        public abstract void MergeSave(AbstractSaveData mergeWith);

        public abstract void SaveLocally();
    }
}
