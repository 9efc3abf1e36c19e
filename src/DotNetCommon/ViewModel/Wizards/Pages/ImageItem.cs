/*
 * Plain image entry holding a path and its size in two forms; ToString yields the path for
 * display.
 */
namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class ImageItem
    {
        public string Path { get; set; }
        public string Size { get; set; }
        public long lSize { get; set; }

        public override string ToString()
        {
            return Path;
        }

    }
}
