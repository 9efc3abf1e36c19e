/*
 * Enums and one attribute for code-analysis hints. The flag enums hold bit values, and several
 * members are unions of others, so a test against a combined value needs a bitwise check.
 */
using System;

#pragma warning disable 1591

namespace DotNetCommon.Annotations {

    public enum AssertionConditionType {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum CollectionAccessType {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// 6 sets bits 2 and 4, so it includes ModifyExistingContent.
        /// </summary>
        UpdatedContent = 6
    }

    [Flags]
    public enum ImplicitUseKindFlags {
        /// <summary>
        /// 7 is Access, Assign and fixed-signature instantiation together.
        /// </summary>
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithMembers = 3
    }

    /// <summary>
    /// Marks the method that raises PropertyChanged for a type implementing
    /// INotifyPropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
    }

}
