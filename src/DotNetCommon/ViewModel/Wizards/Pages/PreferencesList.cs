/*
 * Keeps at most one preferences object per concrete type, merges their UI preferences for a given
 * wizard type, and saves or loads the whole set with BinaryFormatter. GetUIPreferencesList
 * de-duplicates entries by label, then removes the ones that do not apply to the project type,
 * matching by localized label text. Serialize writes the list and then drops it. Deserialize
 * replaces the list, accepts only types vetted by the nested binder, and reports failure instead
 * of throwing.
 */
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using JalraLia.NET.Common.Localization;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class PreferencesList
    {
        public static readonly string PreferencesDefaultFolder = "Profiles";
        public static readonly string PreferencesDefaultName = "Profile.bin";
        /// <summary>
        /// Created lazily on the first AddPreferences call. It is also null after Serialize or a
        /// failed Deserialize, and every reader treats null as empty.
        /// </summary>
        private List<IWizardPreferences> _preferences;

        public void AddPreferences(IWizardPreferences pref)
        {
            if( _preferences == null)
            {
                _preferences = new List<IWizardPreferences>();
            }

            // Uniqueness is by exact runtime type: a second object of the same type is ignored and
            // the first one is kept.
            var exist = GetPreferences(pref.GetType()) != null;
            if (!exist)
            {
                _preferences.Add(pref);
            }
        }

        public IWizardPreferences GetPreferences(Type type)
        {
            if( _preferences == null || type == null)
            {
                return null;
            }

            foreach(var pref in _preferences)
            {
                // Matching uses exact type equality, so asking for a base type or an interface
                // does not find derived instances.
                if( pref.GetType() == type )
                {
                    return pref;
                }
            }
            return null;
        }

        public void Clear()
        {
            if( _preferences == null)
            {
                return;
            }
            _preferences.Clear();
        }

        public List<UIPreference> GetUIPreferencesList(ProjectType type)
        {
            var list = new List<UIPreference>();
            if (_preferences == null)
            {
                return list;
            }

            foreach (var pref in _preferences)
            {
                foreach (var uiPref in pref.GetUIPreferences())
                {
                     // The first preference with a given label wins, in the order the objects were
                     // added; later entries with the same label are skipped.
                     if (list.Exists(x => uiPref.Label == x.Label) == false)
                     {
                         list.Add(uiPref);
                     }
                }
            }

            // Filtering happens after merging, so excluded labels are removed whichever object
            // supplied them.
            ExcludePreferencesForWizard(list, type);
            return list;
        }

        private void ExcludePreferencesForWizard(List<UIPreference> list, ProjectType type)
        {
            switch(type)
            {
                case ProjectType.CreateDataImage:
                case ProjectType.EditDataImage:
                    // Labels are compared with current-language strings, and for the first three
                    // only after trailing colons are trimmed, so a label held in another language
                    // is not removed. Project types without a case keep the full list.
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4607).TrimEnd(':');});
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4608).TrimEnd(':'); });
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4609).TrimEnd(':'); });
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8043); }); // Copy disc name to label
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8292); }); // Erase disc before burning option
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4450); }); // Eject disc after burning
                    break;
                case ProjectType.BurnData:
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4607).TrimEnd(':'); });
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4608).TrimEnd(':'); });
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4609).TrimEnd(':'); });
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(5094); }); // Verify disc after burning
                    break;
                case ProjectType.CreateAudioImage:
                case ProjectType.EditAudioImage:
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8043); }); // Copy disc name to label
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8292); }); // Erase disc before burning option
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4450); }); // Eject disc after burning
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(9108); }); // Break tracks that have the following gap
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(9107); }); // Normalization
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(5201); }); // Normalized with ReplayGain
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(9238); }); // Maintain the pause length at the beginning of track 1 when breaking up tracks
                    break;
                case ProjectType.BurnAudio:
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8043); }); // Copy disc name to label
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4450); }); // Eject disc after burning
                    break;
                case ProjectType.BurnImage:
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8292); }); // Erase disc before burning option
                    break;
                case ProjectType.GrabImage:
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8043); }); // Copy disc name to label
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(8292); }); // Erase disc before burning option
                    list.RemoveAll((el) => { return el.Label == DTLocalization.GetString(4450); }); // Eject disc after burning
                    break;
            }

        }

        public bool Serialize(string path)
        {
            // Nothing is written for a null or empty list, and the file is not touched.
            if (_preferences == null || _preferences.Count == 0)
            {
                return false;
            }

            // Unlike in Deserialize, file and formatter exceptions are not caught here and reach
            // the caller.
            using (Stream stream = File.OpenWrite(path))
            {
                var bformatter = new BinaryFormatter();
                bformatter.Serialize(stream, _preferences);
            }
            // After a successful write the in-memory set is dropped. Until preferences are added
            // or loaded again, GetPreferences returns null and GetUIPreferencesList returns an
            // empty list.
            _preferences = null;
            return true;
        }

        public bool Deserialize(string path)
        {
            // The list is reset first, so any failure leaves it null rather than holding the
            // previous set.
            _preferences = null;

            try
            {
                using (Stream stream = File.Open(path, FileMode.Open))
                {
                    var bformatter = new BinaryFormatter();
                    // The binder is consulted for each type name in the stream; a rejected type
                    // throws, and the catch below turns that into a false result.
                    bformatter.Binder = new RestrictedTypesBinder();
                    // A payload that is not a List<IWizardPreferences> becomes null through the as
                    // cast.
                    _preferences = bformatter.Deserialize(stream) as List<IWizardPreferences>;
                }
            }
            catch (Exception) {}

            // An empty list that loads without error still reports false.
            return _preferences != null && _preferences.Count > 0;
        }

        private sealed class RestrictedTypesBinder : SerializationBinder
        {
            /// <summary>
            /// These non-primitive system types are accepted alongside primitives and enums.
            /// </summary>
            private static readonly Type[] AllowedSystemTypes =
            {
                typeof(string),
                typeof(decimal),
                typeof(DateTime),
                typeof(DateTimeOffset),
                typeof(TimeSpan),
                typeof(Guid)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that does not resolve gives null and is rejected the same way as a
                // disallowed type.
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type is not allowed in preferences: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so string[] passes and an array of a
                // rejected type fails.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }

                // Every generic argument must pass, and the generic type itself must then pass the
                // checks below. Example: List<IWizardPreferences> has an argument assignable to
                // IWizardPreferences, and List lives in the assembly defining object under
                // System.Collections.Generic, so it is allowed. Dictionary<string, Action> fails
                // because Action is a delegate.
                if (type.IsGenericType)
                {
                    foreach (var argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                }

                if (type.IsPrimitive || type.IsEnum || Array.IndexOf(AllowedSystemTypes, type) >= 0)
                {
                    return true;
                }

                // Types from this assembly or from the interface's assembly are accepted, as is
                // any implementer of IWizardPreferences wherever it is defined.
                if (type.Assembly == typeof(PreferencesList).Assembly
                    || type.Assembly == typeof(IWizardPreferences).Assembly
                    || typeof(IWizardPreferences).IsAssignableFrom(type))
                {
                    return true;
                }

                // Any remaining type passes only if it is defined in the same assembly as object
                // and in exactly the System.Collections.Generic namespace.
                return type.Assembly == typeof(object).Assembly
                    && string.Equals(type.Namespace, "System.Collections.Generic", StringComparison.Ordinal);
            }
        }
    }

}
