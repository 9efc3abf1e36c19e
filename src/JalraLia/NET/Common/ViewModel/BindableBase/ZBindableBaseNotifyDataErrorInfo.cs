using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace JalraLia.NET.Common.ViewModel.BindableBase
{
    /// <summary>
    /// A bindable model that reports validation errors per property. Properties carrying
    /// validation attributes are checked by ValidateAllProperties; the messages are kept in
    /// Errors by property name.
    /// </summary>
    public abstract class ZBindableBaseNotifyDataErrorInfo : ZBindableBase, INotifyDataErrorInfo
    {
        protected readonly Dictionary<string, List<string>> Errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }

        /// <summary>
        /// The messages of one property, or of all properties for a null or empty name.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return Errors.Values.SelectMany(messages => messages).ToList();
            return Errors.TryGetValue(propertyName, out List<string> messages) ? messages : null;
        }

        /// <summary>
        /// Checks every public property that has validation attributes. Only those getters are
        /// read, so properties with side effects are not touched.
        /// </summary>
        public void ValidateAllProperties()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 ||
                    !property.GetCustomAttributes(typeof(ValidationAttribute), true).Any())
                    continue;

                var results = new List<ValidationResult>();
                Validator.TryValidateProperty(property.GetValue(this), new ValidationContext(this) { MemberName = property.Name }, results);
                SetErrors(property.Name, results.Select(result => result.ErrorMessage).ToList());
            }
        }

        private void SetErrors(string propertyName, List<string> messages)
        {
            bool hadErrors = Errors.ContainsKey(propertyName);
            if (messages.Count > 0)
                Errors[propertyName] = messages;
            else
                Errors.Remove(propertyName);

            if (hadErrors || messages.Count > 0)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                OnPropertyChanged(nameof(HasErrors));
            }
        }
    }
}
