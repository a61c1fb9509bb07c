// Stand-in for the engine's object model: Object, GameObject, Component, MonoBehaviour and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            // Unity delays destruction to the end of the frame and calls OnDestroy. This stub
            // marks the object destroyed at once, so it equals null immediately, and it calls no
            // OnDestroy.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components) c.destroyed = true;
                Host.objects.Remove(go);
            }
        }

        // A destroyed Object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public void SetActive(bool value)
        {
            // Unlike Unity, SetActive calls no OnEnable or OnDisable and stops no coroutines; it
            // only logs.
            if (active != value) Debug.Log(name + (value ? " shown" : " hidden"));
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Host.Call(c, "Awake");
            return c;
        }

        public void SendMessage(string methodName, object value)
        {
            // Components without the method are skipped silently, while Unity's SendMessage logs
            // an error by default when nothing receives it.
            foreach (Component c in components.ToList()) Host.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return new Coroutine(this, routine);
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Resumed once a frame after what it yielded is over: null, WaitForSeconds, WWW or another Coroutine.
    public class Coroutine : YieldInstruction
    {
        private MonoBehaviour owner;
        private IEnumerator routine;
        private int startFrame;
        private float waitLeft;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            startFrame = Host.frameCount;
            Host.routines.Add(this);
            Next();
        }

        private void Next()
        {
            bool more = false;
            Host.Run(() => more = routine.MoveNext());
            if (!more) Finish();
            else waitLeft = routine.Current is WaitForSeconds w ? w.seconds : 0;
        }

        private void Finish()
        {
            done = true;
            Host.routines.Remove(this);
        }

        internal void Step(float deltaTime)
        {
            if (done || startFrame == Host.frameCount) return;
            if (owner == null) { Finish(); return; }
            object current = routine.Current;
            if (current is WaitForSeconds && (waitLeft -= deltaTime) > 0) return;
            if (current is WWW www && !www.isDone) return;
            if (current is Coroutine c && !c.done) return;
            Next();
        }
    }
}
