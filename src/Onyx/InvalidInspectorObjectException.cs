/*
 * Exception naming an invalid inspector field and the Unity object that holds it, with an optional
 * detail text. Message is built on each access from FieldName and UnityObject.name, so it needs a
 * non-null object.
 */
using System;
using UnityEngine;

namespace Onyx {
    public class InvalidInspectorObjectException : Exception {
        public readonly string FieldName;
        public readonly UnityEngine.Object UnityObject;
        public readonly string SubMessage;

        public InvalidInspectorObjectException(string fieldName, UnityEngine.Object unityObj)
        {
            this.FieldName = fieldName;
            this.UnityObject = unityObj;
        }

        public InvalidInspectorObjectException(string propertyName, UnityEngine.Object unityObj, string message)
            : this(propertyName, unityObj) {
            this.SubMessage = message;
        }

        public override string Message {
            get {
                // A null or empty SubMessage drops the detail part and the text ends with a period
                // instead.
                if (!string.IsNullOrEmpty(this.SubMessage)) {
                    return "Inspector field '" + FieldName + "' on object '" + UnityObject.name + "' is invalid: " + SubMessage;
                }

                return "Inspector field '" + FieldName + "' on object '" + UnityObject.name + "' is invalid.";
            }
        }
    }
}
