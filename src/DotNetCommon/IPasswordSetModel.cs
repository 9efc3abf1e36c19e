namespace DotNetCommon {
    /// <summary>
    /// A page model that can protect its result with a password. The password control writes both
    /// boxes into the model; the page validations compare them only while IsSetPasswordChecked is
    /// set.
    /// </summary>
    public interface IPasswordSetModel {
        bool IsSetPasswordChecked { get; }
        string Password { get; set; }
        string PasswordConfirm { get; set; }
    }
}
