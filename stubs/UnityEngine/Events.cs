// Stand-in for UnityEngine.Events (Unity engine): UnityAction and UnityEvent with runtime
// listeners. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction<T0>(T0 arg0);

[Serializable]
public class UnityEvent<T0>
{
    private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => calls.Add(call);
    public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
}
