namespace DotNetCommon {
    /// <summary>
    /// A page model with an image file path. The image browse control writes a dropped file into
    /// ImagePath, and the page validations read it.
    /// </summary>
    public interface IBrowseImageFileModel {
        string ImagePath { get; set; }
    }
}
