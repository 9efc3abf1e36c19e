/*
 * Holds a bool in a mutable object, with implicit conversions both ways so it can be used wherever
 * a bool is expected.
 */
namespace JalraLia.NET.Common.Utils.PreferencesUtils
{
    public class BooleanSetting
    {
        public BooleanSetting(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }

        public static implicit operator bool(BooleanSetting setting)
        {
            // A null setting reads as false.
            return (setting != null) && (setting.Value);
        }

        public static implicit operator BooleanSetting(bool value)
        {
            return new BooleanSetting(value);
        }
    }
}
