/*
 * Runs actions on background threads, at most capacity at once. enqueue only records work. update
 * is called repeatedly from one thread: it runs onFinish for finished workers on the calling
 * thread, then starts waiting workers in FIFO order. It returns whether any work remains; with
 * capacity 0 nothing ever starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public class WorkQueue
{
    private class Worker
    {
        public Thread thread;
        public Action onStart;
        public Action onFinish;
        /// <summary>
        /// Volatile, so the flag set by the worker thread is seen by the thread running update.
        /// </summary>
        public volatile bool finished = false;

        public Worker(Action _onStart, Action _onFinish)
        {
            thread = new Thread(run);
            onStart = _onStart;
            onFinish = _onFinish;
        }

        public void start()
        {
            thread.Start();
        }

        public void run()
        {
            onStart();
            finished = true;
        }
    }

    private int capacity;
    private Queue<Worker> waitings = new Queue<Worker>();
    private List<Worker> workings = new List<Worker>();

    public WorkQueue(int _capacity)
    {
        capacity = _capacity;
    }

    public void enqueue(Action onStart, Action onFinish)
    {
        waitings.Enqueue(new Worker(onStart, onFinish));
    }

    public bool update()
    {
        for (int i = 0; i != workings.Count; ++i)
        {
            var worker = workings[i];
            if (worker.finished)
            {
                worker.onFinish();
                // Decrementing i revisits the element that moved into the removed slot.
                workings.RemoveAt(i--);
            }
        }
        while (workings.Count < capacity && waitings.Count > 0)
        {
            Worker worker = waitings.Dequeue();
            worker.start();
            workings.Add(worker);
        }

        return workings.Count > 0 || waitings.Count > 0;
    }
}
