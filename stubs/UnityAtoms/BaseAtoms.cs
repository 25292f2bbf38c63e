// Stand-in for Unity Atoms' base atoms (UnityAtoms.BaseAtoms): Bool, Int, Float, String and Void families.
using System;
using UnityEngine;

namespace UnityAtoms
{
    [Serializable] public struct Void { }
}

namespace UnityAtoms.BaseAtoms
{
    public sealed class VoidEvent : AtomEvent<Void> { public void Raise() => Raise(new Void()); }

    [Serializable] public struct BoolPair : IPair<bool> { [SerializeField] bool _item1, _item2; public bool Item1 { get => _item1; set => _item1 = value; } public bool Item2 { get => _item2; set => _item2 = value; } }
    public sealed class BoolEvent : AtomEvent<bool> { }
    public sealed class BoolPairEvent : AtomEvent<BoolPair> { }
    public abstract class BoolBoolFunction : AtomFunction<bool, bool> { }
    public sealed class BoolConstant : AtomBaseVariable<bool> { }
    /// <summary>
    /// BoolVariable here has no Toggle method, which Unity Atoms' BoolVariable offers.
    /// </summary>
    public sealed class BoolVariable : AtomVariable<bool, BoolPair, BoolEvent, BoolPairEvent, BoolBoolFunction> { protected override bool ValueEquals(bool other) => _value == other; }
    public class BoolVariableInstancer : AtomVariableInstancer<BoolVariable, BoolPair, bool, BoolEvent, BoolPairEvent, BoolBoolFunction> { }
    [Serializable]
    public sealed class BoolReference : AtomReference<bool, BoolPair, BoolConstant, BoolVariable, BoolEvent, BoolPairEvent, BoolBoolFunction, BoolVariableInstancer>
    {
        /// <summary>
        /// Only the parameterless constructor exists here; Unity Atoms' references, this one and
        /// the Int, Float and String ones alike, also take a starting value, a constructor the base
        /// class here has but no subclass exposes.
        /// </summary>
        public BoolReference() { }
        protected override bool ValueEquals(bool other) => Value == other;
    }

    [Serializable] public struct IntPair : IPair<int> { [SerializeField] int _item1, _item2; public int Item1 { get => _item1; set => _item1 = value; } public int Item2 { get => _item2; set => _item2 = value; } }
    public sealed class IntEvent : AtomEvent<int> { }
    public sealed class IntPairEvent : AtomEvent<IntPair> { }
    public abstract class IntIntFunction : AtomFunction<int, int> { }
    public sealed class IntConstant : AtomBaseVariable<int> { }
    /// <summary>
    /// Unity Atoms' IntVariable also has Add, Subtract, Multiply and Divide, and its FloatVariable
    /// likewise; neither has them here.
    /// </summary>
    public sealed class IntVariable : AtomVariable<int, IntPair, IntEvent, IntPairEvent, IntIntFunction> { protected override bool ValueEquals(int other) => _value == other; }
    public class IntVariableInstancer : AtomVariableInstancer<IntVariable, IntPair, int, IntEvent, IntPairEvent, IntIntFunction> { }
    [Serializable]
    public sealed class IntReference : AtomReference<int, IntPair, IntConstant, IntVariable, IntEvent, IntPairEvent, IntIntFunction, IntVariableInstancer>
    {
        public IntReference() { }
        protected override bool ValueEquals(int other) => Value == other;
    }

    [Serializable] public struct FloatPair : IPair<float> { [SerializeField] float _item1, _item2; public float Item1 { get => _item1; set => _item1 = value; } public float Item2 { get => _item2; set => _item2 = value; } }
    public sealed class FloatEvent : AtomEvent<float> { }
    public sealed class FloatPairEvent : AtomEvent<FloatPair> { }
    public abstract class FloatFloatFunction : AtomFunction<float, float> { }
    public sealed class FloatConstant : AtomBaseVariable<float> { }
    public sealed class FloatVariable : AtomVariable<float, FloatPair, FloatEvent, FloatPairEvent, FloatFloatFunction> { protected override bool ValueEquals(float other) => _value == other; }
    public class FloatVariableInstancer : AtomVariableInstancer<FloatVariable, FloatPair, float, FloatEvent, FloatPairEvent, FloatFloatFunction> { }
    [Serializable]
    public sealed class FloatReference : AtomReference<float, FloatPair, FloatConstant, FloatVariable, FloatEvent, FloatPairEvent, FloatFloatFunction, FloatVariableInstancer>
    {
        public FloatReference() { }
        protected override bool ValueEquals(float other) => Value == other;
    }

    [Serializable] public struct StringPair : IPair<string> { [SerializeField] string _item1, _item2; public string Item1 { get => _item1; set => _item1 = value; } public string Item2 { get => _item2; set => _item2 = value; } }
    public sealed class StringEvent : AtomEvent<string> { }
    public sealed class StringPairEvent : AtomEvent<StringPair> { }
    public abstract class StringStringFunction : AtomFunction<string, string> { }
    public sealed class StringConstant : AtomBaseVariable<string> { }
    public sealed class StringVariable : AtomVariable<string, StringPair, StringEvent, StringPairEvent, StringStringFunction> { protected override bool ValueEquals(string other) => _value == other; }
    public class StringVariableInstancer : AtomVariableInstancer<StringVariable, StringPair, string, StringEvent, StringPairEvent, StringStringFunction> { }
    [Serializable]
    public sealed class StringReference : AtomReference<string, StringPair, StringConstant, StringVariable, StringEvent, StringPairEvent, StringStringFunction, StringVariableInstancer>
    {
        public StringReference() { }
        protected override bool ValueEquals(string other) => Value == other;
    }
}
