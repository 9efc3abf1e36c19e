/*
 * Three modes with implicit values 0 to 2; New is the default.
 */
namespace DotNetCommon.Enums {
    public enum ProjectContinuationMode {
        New,
        Continue,
        NotDefined
    }
}
