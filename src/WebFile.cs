using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// File and HTTP work done off the main thread. Results are handed back on the main thread by a
/// coroutine on the owner.
/// </summary>
public class WebFile
{
    private static readonly HttpClient http = new HttpClient();

    /// <summary>
    /// Copies each named file from src to dst on WorkQueue workers. onEach runs as each copy ends,
    /// then onDone once all are copied, or onError with the first failure's message.
    /// </summary>
    public static void copyFiles(MonoBehaviour owner, string src, string dst, string[] names, Action onEach, Action onDone, Action<string> onError)
    {
        WorkQueue queue = new WorkQueue(2);
        string error = null;
        foreach (string name in names)
        {
            string file = name;
            queue.enqueue(() =>
            {
                try
                {
                    File.Copy(src + file, dst + file, true);
                }
                catch (Exception e)
                {
                    lock (queue)
                    {
                        error = error ?? e.Message;
                    }
                }
            }, onEach);
        }
        owner.StartCoroutine(waitCopies(queue, () =>
        {
            if (error != null)
            {
                onError(error);
            }
            else
            {
                onDone();
            }
        }));
    }

    private static IEnumerator waitCopies(WorkQueue queue, Action callback)
    {
        while (queue.update())
        {
            yield return null;
        }
        callback();
    }

    /// <summary>
    /// HTTP GET of url; onText gets the body, onError the failure's message. Without an owner there
    /// is no main thread to hand the answer back on, so it is dropped.
    /// </summary>
    public static void loadHttpText(MonoBehaviour owner, string url, Action<string> onText, Action<string> onError)
    {
        Task<string> task = http.GetStringAsync(url);
        if (owner != null)
        {
            owner.StartCoroutine(waitText(task, onText, onError));
        }
    }

    private static IEnumerator waitText(Task<string> task, Action<string> onText, Action<string> onError)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsCompletedSuccessfully)
        {
            onText(task.Result);
        }
        else
        {
            onError(task.Exception != null ? task.Exception.GetBaseException().Message : "canceled");
        }
    }
}
