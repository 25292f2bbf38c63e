// Stand-in for Unity Atoms (UnityAtoms): variables, events, references and instancers as ScriptableObjects and components.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityAtoms
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class EditorIcon : Attribute { public EditorIcon(string icon) { } }

    public interface IPair<T> { T Item1 { get; set; } T Item2 { get; set; } }
    public interface IGetEvent { E GetEvent<E>() where E : AtomEventBase; }
    public interface ISetEvent { void SetEvent<E>(E e) where E : AtomEventBase; }

    public abstract class AtomEventBase : ScriptableObject
    {
        event Action onNoValue;
        public void Register(Action del) => onNoValue += del;
        public void Unregister(Action del) => onNoValue -= del;
        protected void RaiseNoValue() => onNoValue?.Invoke();
    }

    public class AtomEvent<T> : AtomEventBase
    {
        event Action<T> onEvent;
        /// <summary>
        /// Listeners are called at once with no replay buffer here; Unity Atoms' AtomEvent can also
        /// keep recent values and replay them to listeners that register later.
        /// </summary>
        public void Raise(T item) { onEvent?.Invoke(item); RaiseNoValue(); }
        public void Register(Action<T> del) => onEvent += del;
        public void Unregister(Action<T> del) => onEvent -= del;
    }

    public abstract class AtomBaseVariable : ScriptableObject
    {
        public abstract object BaseValue { get; set; }
    }

    public class AtomBaseVariable<T> : AtomBaseVariable
    {
        [SerializeField] protected T _value;
        public virtual T Value { get => _value; set => _value = value; }
        public override object BaseValue { get => Value; set => Value = (T)value; }
    }

    public abstract class AtomVariable<T, P, E1, E2, F> : AtomBaseVariable<T>, IGetEvent, ISetEvent
        where P : struct, IPair<T> where E1 : AtomEvent<T> where E2 : AtomEvent<P> where F : AtomFunction<T, T>
    {
        [SerializeField] protected T _initialValue, _oldValue;
        [SerializeField] E1 _changed;
        [SerializeField] E2 _changedWithHistory;

        public E1 Changed { get => _changed ??= CreateInstance<E1>(); set => _changed = value; }
        public E2 ChangedWithHistory { get => _changedWithHistory ??= CreateInstance<E2>(); set => _changedWithHistory = value; }
        public T OldValue => _oldValue;
        public override T Value { get => _value; set => SetValue(value); }

        protected abstract bool ValueEquals(T other);

        // Like Unity Atoms at start-up, a loaded (or copied) variable starts from its initial value.
        void OnEnable() { _value = _initialValue; _oldValue = _initialValue; }

        /// <summary>
        /// No pre-change transformers run here, so F never takes part; Unity Atoms passes the new
        /// value through the variable's transformers before comparing and storing it.
        /// </summary>
        public bool SetValue(T newValue, bool forceEvent = false)
        {
            if (!forceEvent && ValueEquals(newValue)) return false;
            _oldValue = _value;
            _value = newValue;
            _changed?.Raise(_value);
            _changedWithHistory?.Raise(new P { Item1 = _value, Item2 = _oldValue });
            return true;
        }

        public E GetEvent<E>() where E : AtomEventBase
        {
            if (typeof(E) == typeof(E1)) return (E)(AtomEventBase)Changed;
            if (typeof(E) == typeof(E2)) return (E)(AtomEventBase)ChangedWithHistory;
            throw new NotSupportedException($"Event type {typeof(E)} not supported! Use {typeof(E1)} or {typeof(E2)}.");
        }

        public void SetEvent<E>(E e) where E : AtomEventBase
        {
            if (e is E1 c) _changed = c;
            else if (e is E2 h) _changedWithHistory = h;
            else throw new NotSupportedException($"Event type {typeof(E)} not supported!");
        }
    }

    public enum AtomReferenceUsage { Value, Constant, Variable, VariableInstancer }

    [Serializable]
    public abstract class AtomReference<T, P, C, V, E1, E2, F, VI> : IGetEvent, ISetEvent
        where P : struct, IPair<T> where C : AtomBaseVariable<T> where V : AtomVariable<T, P, E1, E2, F>
        where E1 : AtomEvent<T> where E2 : AtomEvent<P> where F : AtomFunction<T, T> where VI : AtomVariableInstancer<V, P, T, E1, E2, F>
    {
        [SerializeField] protected AtomReferenceUsage _usage;
        [SerializeField] protected T _value;
        [SerializeField] protected C _constant;
        [SerializeField] protected V _variable;
        [SerializeField] protected VI _variableInstancer;

        protected AtomReference() { }
        protected AtomReference(T value) { _usage = AtomReferenceUsage.Value; _value = value; }

        public T Value
        {
            get => _usage switch { AtomReferenceUsage.Constant => _constant.Value, AtomReferenceUsage.Variable => _variable.Value, AtomReferenceUsage.VariableInstancer => _variableInstancer.Value, _ => _value };
            set
            {
                switch (_usage)
                {
                    case AtomReferenceUsage.Variable: _variable.Value = value; break;
                    case AtomReferenceUsage.VariableInstancer: _variableInstancer.Value = value; break;
                    case AtomReferenceUsage.Constant: throw new InvalidOperationException("Can't reassign constant value");
                    default: _value = value; break;
                }
            }
        }

        protected abstract bool ValueEquals(T other);
        public bool Equals(AtomReference<T, P, C, V, E1, E2, F, VI> other) => other != null && ValueEquals(other.Value);

        V Var => _usage == AtomReferenceUsage.VariableInstancer ? _variableInstancer.Variable : _usage == AtomReferenceUsage.Variable ? _variable : throw new NotSupportedException($"Can't get an event from a reference used as {_usage}.");
        public E GetEvent<E>() where E : AtomEventBase => Var.GetEvent<E>();
        public void SetEvent<E>(E e) where E : AtomEventBase => Var.SetEvent(e);
    }

    public enum AtomEventReferenceUsage { Event, EventInstancer, Variable, VariableInstancer }

    [Serializable]
    public abstract class AtomEventReference<T, V, E, VI, EI> : IGetEvent
        where V : IGetEvent, ISetEvent where E : AtomEvent<T> where VI : IGetEvent where EI : AtomEventInstancer<T, E>
    {
        [SerializeField] protected AtomEventReferenceUsage _usage;
        [SerializeField] protected E _event;
        [SerializeField] protected EI _eventInstancer;
        [SerializeField] protected V _variable;
        [SerializeField] protected VI _variableInstancer;

        public E Event => _usage switch
        {
            AtomEventReferenceUsage.EventInstancer => _eventInstancer.Event,
            AtomEventReferenceUsage.Variable => _variable.GetEvent<E>(),
            AtomEventReferenceUsage.VariableInstancer => _variableInstancer.GetEvent<E>(),
            _ => _event,
        };
        public E1 GetEvent<E1>() where E1 : AtomEventBase => Event as E1;
    }

    public abstract class AtomEventInstancer<T, E> : MonoBehaviour, IGetEvent where E : AtomEvent<T>
    {
        [SerializeField] protected E _base;
        E instance;
        /// <summary>
        /// The copy is made on first use here, while Unity Atoms' instancers make theirs when the
        /// component is enabled; the variable instancer below does the same.
        /// </summary>
        public E Event => instance ??= _base != null ? Instantiate(_base) : ScriptableObject.CreateInstance<E>();
        public E1 GetEvent<E1>() where E1 : AtomEventBase => Event as E1;
    }

    public abstract class AtomVariableInstancer<V, P, T, E1, E2, F> : MonoBehaviour, IGetEvent
        where V : AtomVariable<T, P, E1, E2, F> where P : struct, IPair<T> where E1 : AtomEvent<T> where E2 : AtomEvent<P> where F : AtomFunction<T, T>
    {
        [SerializeField] protected V _base;
        V instance;
        public V Variable => instance ??= _base != null ? Instantiate(_base) : ScriptableObject.CreateInstance<V>();
        public T Value { get => Variable.Value; set => Variable.Value = value; }
        public E GetEvent<E>() where E : AtomEventBase => Variable.GetEvent<E>();
    }

    public abstract class AtomEventReferenceListener<T, E, ER, UER> : MonoBehaviour
        where E : AtomEvent<T> where ER : IGetEvent where UER : UnityEvent<T>
    {
        [SerializeField] protected ER _eventReference;
        [SerializeField] protected UER _unityEventResponse;
        [SerializeField] protected List<AtomAction<T>> _actionResponses = new List<AtomAction<T>>();
        E registered;

        void OnEnable() { registered = _eventReference?.GetEvent<E>(); registered?.Register(OnEventRaised); }
        void OnDisable() { registered?.Unregister(OnEventRaised); registered = null; }

        public void OnEventRaised(T item)
        {
            _unityEventResponse?.Invoke(item);
            foreach (var a in _actionResponses) a?.Do(item);
        }
    }

    /// <summary>
    /// Empty here; Unity Atoms' AtomAction declares an abstract Do with no argument, and its
    /// AtomCondition and AtomFunction declare Call.
    /// </summary>
    public abstract class AtomAction : ScriptableObject { }
    public abstract class AtomAction<T> : ScriptableObject { public abstract void Do(T t); }
    public abstract class AtomCondition<T> : ScriptableObject { }
    public abstract class AtomFunction<R, T> : ScriptableObject { }

    /// <summary>
    /// Holds no list here, unlike Unity Atoms' value lists, which store values and raise events on
    /// add, remove and clear.
    /// </summary>
    public abstract class AtomValueList<T, E> : ScriptableObject where E : AtomEvent<T> { }

    /// <summary>
    /// Has no Do here, so it never sets the variable; Unity Atoms' SetVariableValue copies the
    /// reference's value into the variable.
    /// </summary>
    public abstract class SetVariableValue<T, P, V, C, R, E1, E2, F, VI> : AtomAction
        where P : struct, IPair<T> where V : AtomVariable<T, P, E1, E2, F> where C : AtomBaseVariable<T>
        where R : AtomReference<T, P, C, V, E1, E2, F, VI> where E1 : AtomEvent<T> where E2 : AtomEvent<P>
        where F : AtomFunction<T, T> where VI : AtomVariableInstancer<V, P, T, E1, E2, F>
    {
        [SerializeField] protected V _variable;
        [SerializeField] protected R _value;
    }

    /// <summary>
    /// Does nothing here; Unity Atoms adds the instancer's variable to a collection when enabled
    /// and removes it when disabled.
    /// </summary>
    public abstract class SyncVariableInstancerToCollection<T, V, VI> : MonoBehaviour where V : AtomBaseVariable<T> where VI : MonoBehaviour
    {
        [SerializeField] protected VI _variableInstancer;
    }
}
