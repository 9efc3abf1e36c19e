/*
 * A file node whose Size is read from the file's length when the node is constructed.
 */
using System.IO;

namespace DotNetCommon.FSExplorer
{
    public class FSExplorerFileItem : BaseFSExplorerItem
    {
        public FSExplorerFileItem(string path, FSExplorerFolderItem parent, int indentationLevel) : base(path, parent, indentationLevel)
        {
            var fileInfo = new FileInfo(path);
            Size = fileInfo.Length;
        }
    }
}
