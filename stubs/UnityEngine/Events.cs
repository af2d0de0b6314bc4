// Stand-in for the Unity engine: UnityEvent (UnityEngine.Events), holding the persistent listeners the inspector wires,
// as the prefab and scene files give them. No script adds a listener at run time, so there are no others.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        sealed class Call
        {
            public Object target;
            public MethodInfo method;
            public object argument;
        }

        List<Call> _calls = new List<Call>();

        public int GetPersistentEventCount() => _calls.Count;
        public string GetPersistentMethodName(int index) => _calls[index].method.Name;
        public Object GetPersistentTarget(int index) => _calls[index].target;

        /// <summary>The stand-in's own: the argument the inspector gives the listener, null where the event passes its value.</summary>
        public object GetPersistentArgument(int index) => _calls[index].argument;

        /// <summary>A listener given its own argument, or none (null) where the event passes its value.</summary>
        internal void AddPersistentListener(Object target, MethodInfo method, object argument)
        {
            _calls.Add(new Call { target = target, method = method, argument = argument });
        }

        /// <summary>A copy for an instantiated object, its targets moved to the copies.</summary>
        internal UnityEventBase Remapped(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._calls = _calls.Select(c => new Call
            {
                target = map.TryGetValue(c.target, out Object mapped) ? mapped : c.target,
                method = c.method, argument = c.argument
            }).ToList();
            return copy;
        }

        /// <summary>Calls each listener whose target still lives: with its own argument, the event's value, or nothing.</summary>
        protected void Send(object value)
        {
            foreach (Call c in _calls.ToArray())
            {
                if (c.target == null) continue;
                object[] args = c.method.GetParameters().Length == 0 ? null : new[] { c.argument ?? value };
                c.method.Invoke(c.target, args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => Send(null);
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => Send(arg0);
    }
}
