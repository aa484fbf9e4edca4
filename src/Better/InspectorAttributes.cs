using System;
using UnityEngine;

namespace Better
{
    namespace Attributes
    {
        /// <summary>
        /// Allows you to easily show/reveal and set protected/private properties/fields in the Inspector
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
        public class ShowAttribute : Attribute
        {
            public ShowAttribute()
            {
            }
        }

        /// <summary>
        /// Attribute for serializing non-serialized fields into the editor and into files
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
        public class SerializeAttribute : Attribute
        {
        }

        /// <summary>
        /// An Attribute for creating a popup of values
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
        public class PopupAttribute : Attribute
        {
            public readonly string[] values;

            /// <summary>
            /// Create the popup from values in another field or from a method.
            /// 
            /// If providing names of a method, the method MUST return a string[]
            /// </summary>
            public PopupAttribute(string populateFrom)
            {
                PopulateFrom = populateFrom;
            }

            public string PopulateFrom { get; set; }
            /// <summary>
            /// Left false unless set in the attribute usage.
            /// </summary>
            public bool CaseSensitive { get; set; }
        }

        /// <summary>
        /// Attribute for calling a method when you change a property or field in the Inspector
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
        public class OnChangedAttribute : Attribute
        {
            public OnChangedAttribute(int id, string call)
            {
                Call = call;
            }

            /// <summary>
            /// Chains to the id form with -1.
            /// </summary>
            public OnChangedAttribute(string call)
                : this(-1, call)
            {
            }

            /// <summary>
            /// Chains down with an empty Call, so the empty string means no method to call.
            /// </summary>
            public OnChangedAttribute()
                : this(string.Empty)
            {
            }

            public string Call { get; set; }

            public string Set { get; set; }
        }

        /// <summary>
        /// An Attribute for Popups of Derived Types of a Base Type
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
        public class ShowTypeAttribute : Attribute
        {
            /// <summary>
            /// The popup offers types derived from this base type, and the chosen result is an
            /// object of one of them.
            /// </summary>
            public readonly Type baseType;

            /// <summary>
            /// Result of the popup which will be an object of Derived Type
            /// </summary>
            public ShowTypeAttribute(Type baseType)
            {
                this.baseType = baseType;
            }

            /// <summary>
            /// Defaults to false when not set in the attribute usage.
            /// </summary>
            public bool FromThisGo { get; set; }
        }
    }
}
