/*
 * Describes one catalog file entry: the ids of its file, folder and root, its type, name and
 * extension, its folder and root paths, and the settings used when it is processed.
 */
using System;

namespace RawBaker
{
    public class LrcatFile
    {
        public int FileID { get; set; }
        public int FolderID { get; set; }
        public int RootID { get; set; }

        public FileType Type { get; set; }

        public string Name { get; set; }
        public string Extention { get; set; }

        public string Folder { get; set; }
        public string Root { get; set; }

        public FileSettings Setting { get; set; }
    }
}
