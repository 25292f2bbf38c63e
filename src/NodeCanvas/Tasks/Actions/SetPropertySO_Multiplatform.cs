/*
 * A NodeCanvas action that calls a stored method with parameter as its one argument. Instance
 * methods are called on the target object, and static methods with a null instance. OnValidate
 * reapplies the method when its serialized info reports a change, which retypes parameter to the
 * method's first parameter type. Before serialization, target is fitted to the declaring type, or
 * dropped for a static method. Both info and OnInit report when no method is chosen and when the
 * stored one no longer resolves.
 */
using System;
using System.Reflection;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using ParadoxNotion;
using ParadoxNotion.Design;
using ParadoxNotion.Serialization;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Name("Set Property SO", 7)]
    [Category("✫ Reflected")]
    [Description("Set a property on a script")]
    public class SetPropertySO_Multiplatform : ActionTask, IReflectedWrapper, ISerializationCallbackReceiver
    {

        [SerializeField]
        protected SerializedMethodInfo method;
        
        [SerializeField]
        [RequiredField]
        protected BBObjectParameter target;
        
        [SerializeField]
        protected BBObjectParameter parameter;
        
        /// <summary>
        /// Null when the serialized info cannot be resolved to a real method.
        /// </summary>
        private MethodInfo targetMethod { get { return (MethodInfo)method; } }

        protected override string info
        {
            get
            {
                if ( method == null)
                {
                    return "No Property Selected";
                }
                if ( targetMethod == null)
                {
                    return method.AsString().FormatError();
                }
                var name = targetMethod.IsStatic ? targetMethod.RTReflectedOrDeclaredType().FriendlyName() : target.ToString();
                return string.Format("{0}.{1} = {2}", name, targetMethod.Name, parameter);
            }
        }


        public Type targetType
        {
            get
            {
                // The outcomes are typeof(object) while unresolved, the declaring type for an
                // instance method, and null for a static method.
                if (targetMethod == null) { return typeof(object); }
                if (targetMethod.IsStatic == false) { return targetMethod.RTReflectedOrDeclaredType(); }
                return null;
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // A null type marks a static method, so no target parameter is kept.
            if (targetType == null) { target = null; }
            if (target != null) { target.SetType(targetType); }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize() { }
        ISerializedReflectedInfo IReflectedWrapper.GetSerializedInfo() { return method; }
        public override void OnValidate(ITaskSystem ownerSystem)
        {
            // Only a changed method is reapplied, so parameter keeps its value's type otherwise.
            if (method != null && method.HasChanged())
            {
                SetMethod((MethodInfo)method);
            }
        }

        protected override string OnInit()
        {
            if ( method == null)
            {
                return "No property selected";
            }
            if ( targetMethod == null)
            {
                return string.Format("Missing property '{0}'", method.AsString());
            }
            return null;
        }

        protected override void OnExecute()
        {
            // The parameter value goes in as the single argument. Static methods get null as the
            // instance.
            targetMethod.Invoke(targetMethod.IsStatic ? null : target.value, targetMethod.SingleTempArgsArray(parameter.value));
            EndAction();
        }

        private void SetMethod(MethodInfo method)
        {
            if (method != null)
            {
                this.method = new SerializedMethodInfo(method);
                // Reads the first parameter, so a method with no parameters throws here.
                this.parameter.SetType(method.GetParameters()[0].ParameterType);
            }
        }
    }
}
