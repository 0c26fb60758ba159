// Stand-in for Unity's Component, Behaviour and MonoBehaviour: a component belongs to one
// GameObject and forwards the lookups to it; a Behaviour can be disabled (no Update then);
// a MonoBehaviour is a game script that gets messages (Awake, OnEnable, Start, Update,
// LateUpdate, ...) by reflection from Host, and runs coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return (object)_gameObject != null ? _gameObject._transform : null; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        internal override string GetObjectName()
        {
            return (object)_gameObject != null ? _gameObject.name : base.GetObjectName();
        }

        internal override void SetObjectName(string value)
        {
            if ((object)_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetObjectName(value);
            }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return _gameObject.GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return _gameObject.GetComponentInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return _gameObject.GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren(type, includeInactive);
        }
    }

    public class Behaviour : Component
    {
        // Serialized (copied by Instantiate), as Unity keeps a component's enabled state.
        private bool _enabled = true;

        /// <summary>A disabled behaviour gets no Start, Update or LateUpdate.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour)
                {
                    Host.SyncComponent((MonoBehaviour)this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        /// <summary>OnEnable has run and OnDisable has not since.</summary>
        [NonSerialized] internal bool _live;
        [NonSerialized] internal List<Coroutine> _coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield now; it then resumes in the frame's coroutine step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (_destroyed || !Host.IsLive(_gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            _coroutines.Add(coroutine);
            Host.AdvanceCoroutine(coroutine, true);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                c.Finish();
            }
            _coroutines.Clear();
        }
    }
}
