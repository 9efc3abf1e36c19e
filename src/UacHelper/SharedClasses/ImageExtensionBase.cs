using System.Runtime.Serialization;

namespace UacHelper.SharedClasses
{
    /// <summary>
    /// One image file extension and whether it is to be associated with the program's file type,
    /// as sent to the admin operations.
    /// </summary>
    [DataContract]
    public class ImageExtensionBase
    {
        /// <summary>
        /// Extension with its leading dot, such as ".iso".
        /// </summary>
        [DataMember]
        public string Extension { get; set; }

        /// <summary>
        /// Programmatic identifier of the registered file type the extension is pointed at.
        /// </summary>
        [DataMember]
        public string ProgId { get; set; }

        /// <summary>
        /// True to point the extension at ProgId, false to remove that association.
        /// </summary>
        [DataMember]
        public bool IsAssociated { get; set; }
    }
}
