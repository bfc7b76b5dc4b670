// Stand-in for the UnityMainThreadDispatcher script: work enqueued from any thread is started as a
// coroutine on the main thread in the next Update.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour {
    private static UnityMainThreadDispatcher instance;
    private readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();

    public static UnityMainThreadDispatcher Instance() {
        if (instance == null) {
            instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    public void Enqueue(IEnumerator action) {
        lock (queue) {
            queue.Enqueue(action);
        }
    }

    private void Update() {
        lock (queue) {
            while (queue.Count > 0)
                StartCoroutine(queue.Dequeue());
        }
    }
}
