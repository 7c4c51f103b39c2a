// Stand-in for TaskManager (the public-domain Unity coroutine task helper): Task, a coroutine that can be paused, resumed and stopped.
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a coroutine on a hidden runner behaviour (GameObject "TaskManager", made on first use and
/// again once destroyed: it goes with its scene, and its coroutines with it). While paused the wrapper yields null without advancing the
/// coroutine; Stop ends it for good.
/// </summary>
public class Task {
    private readonly IEnumerator coroutine;
    private bool running;
    private bool paused;
    private bool stopped;

    public Task(IEnumerator c, bool autoStart = true) {
        coroutine = c;
        if (autoStart)
            Start();
    }

    public void Start() {
        if (running || stopped)
            return;
        running = true;
        TaskRunner.Instance.StartCoroutine(Wrapper());
    }

    public void Stop() {
        stopped = true;
        running = false;
    }

    public void Pause() {
        paused = true;
    }

    public void Unpause() {
        paused = false;
    }

    private IEnumerator Wrapper() {
        while (!stopped) {
            if (paused) {
                yield return null;
            } else if (coroutine != null && coroutine.MoveNext()) {
                yield return coroutine.Current;
            } else {
                break;
            }
        }
        stopped = true;
        running = false;
    }
}

/// <summary>The hidden behaviour that runs every Task's wrapper coroutine.</summary>
public class TaskRunner : MonoBehaviour {
    private static TaskRunner instance;

    public static TaskRunner Instance {
        get {
            if (instance == null) {
                GameObject go = new GameObject("TaskManager");
                instance = go.AddComponent<TaskRunner>();
            }
            return instance;
        }
    }
}
