/*
 * Keeps the workers created by Worker.Do, drops those in the Done state each frame, and asks any
 * unfinished worker to stop when the helper is destroyed.
 */
using UnityEngine;

public class WorkerHelper : MonoBehaviourSingleton<WorkerHelper>
{
    public System.Collections.Generic.List<Worker> workers = new System.Collections.Generic.List<Worker>();

    void Start()
    {

    }

    void Update()
    {
        workers.RemoveAll(w => w.State == Worker.StateEnum.Done);
    }

    void OnDestroy()
    {
        foreach (var worker in workers)
        {
            if (worker.State != Worker.StateEnum.Done)
                worker.RequestStop();
        }
    }

    public void Add(Worker w)
    {
        workers.Add(w);
    }
}
