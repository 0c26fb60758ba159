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
            get { return _gameObject._transform; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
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
            if (_destroyed || !Host.IsLive(_gameObject))
            {
                return null; // Unity refuses it too: the object is inactive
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
