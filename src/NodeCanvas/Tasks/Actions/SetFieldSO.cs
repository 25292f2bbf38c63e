/*
 * A NodeCanvas action that assigns setValue to a reflected field kept as SerializedFieldInfo.
 * Instance fields are written on the target object, and static fields with a null instance. Before
 * serialization, the target parameter is retyped to the field's declaring type, or dropped for a
 * static field. Old SetField_0 data migrates by looking up the field from its stored type and
 * name. Both info and OnInit report when no field is chosen and when the stored field no longer
 * resolves.
 */
using System;
using System.Reflection;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using ParadoxNotion;
using ParadoxNotion.Design;
using ParadoxNotion.Serialization;
using ParadoxNotion.Serialization.FullSerializer;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Reflected")]
    [Description("Set a variable on a script")]
    [Name("Set Field SO", 5)]
    [fsMigrateVersions(typeof(SetField_0))]
    public class SetFieldSO : ActionTask, IReflectedWrapper, ISerializationCallbackReceiver, IMigratable<SetField_0>
    {
        [SerializeField]
        protected SerializedFieldInfo field;

        [SerializeField]
        [RequiredField]
        protected BBObjectParameter target;
        
        [SerializeField]
        protected BBObjectParameter setValue;
        
        void IMigratable<SetField_0>.Migrate(SetField_0 model)
        {
            // A null targetType gives a null FieldInfo. The stored info then resolves to nothing,
            // and OnInit reports the error.
            this.field = new SerializedFieldInfo(model.targetType?.RTGetField(model.fieldName));
        }

        private FieldInfo targetField
        {
            // Null when the serialized info cannot be resolved back to a real field.
            get { return (FieldInfo)field; }
        }

		protected override string info
		{
            get 
            {
                // Two distinct cases: nothing was ever chosen, or a choice was stored that no
                // longer resolves.
                if (field == null)
                {
                    return "No Field Selected";
                }
                if (targetField == null)
                {
                    return field.AsString().FormatError();
                }

                // Static fields are shown with their type name, instance fields with the target
                // parameter's text.
                var name = targetField.IsStatic == true ? targetField.RTReflectedOrDeclaredType().FriendlyName() : target.ToString();
                return string.Format("{0}.{1} = {2}", name, targetField.Name, setValue);
            }
        }        


        public Type targetType
        {
            get
            {
                // There are three outcomes: typeof(object) while unresolved, the declaring type
                // for an instance field, and null for a static field.
                if (targetField == null) { return typeof(object); }
                if (targetField.IsStatic == false) { return targetField.RTReflectedOrDeclaredType(); }
                return null;
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // A null type means a static field, so the target parameter is discarded instead of
            // being serialized with no type.
            if (targetType == null) { target = null; }
            if (target != null) { target.SetType(targetType); }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize() { }
        ISerializedReflectedInfo IReflectedWrapper.GetSerializedInfo() { return field; }
        protected override string OnInit()
        {
            if ( field == null)
            {
                return "No Field Selected"; ;
            }
            if ( targetField == null)
            {
                return field.AsString().FormatError();
            }
            return null;
        }
        protected override void OnExecute()
        {
            // Static fields get null as the instance. The action ends in the same call.
            targetField.SetValue(targetField.IsStatic ? null : target.value, setValue.value);
            EndAction();
        }
        
        private void SetTargetField(FieldInfo newField)
        {
            // A null field leaves both the stored field and setValue's type unchanged.
            if ( newField != null)
            {
                this.field = new SerializedFieldInfo(newField);
                this.setValue.SetType( newField.FieldType );
            }
        }

    }
}
