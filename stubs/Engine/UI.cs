// Stand-in for Unity's UnityEngine.Events and UnityEngine.UI API (Unity cannot run here): events, Text, Image, Button.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c.Equals(call)); }
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }

        // For Instantiate: the listeners copied, a target inside the copied hierarchy rebound to its copy.
        internal UnityEvent CopyForClone()
        {
            // Unlike Unity, where Instantiate copies only persistent listeners and drops those
            // added with AddListener, this stub copies runtime listeners into the clone.
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.calls = new List<UnityAction>(calls.Count);
            foreach (UnityAction call in calls)
            {
                UnityAction rebound = null;
                foreach (Delegate d in call.GetInvocationList())
                {
                    Object target = d.Target as Object;
                    UnityAction one = target is null || target.cloneRef is null
                        ? (UnityAction)d
                        : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target.cloneRef, d.Method);
                    rebound += one;
                }
                copy.calls.Add(rebound);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent onClick { get; set; } = new UnityEngine.Events.UnityEvent();
    }
}
