/*
 * Represents a preset that is backed by a settings file on disk, and NSPresetList is an observable
 * collection of presets that views can bind to. Building a preset from a path takes its display
 * name from the file name and writes a minimal XML settings document if no file exists at that
 * path. RenameFile later moves the file so that its name follows Name.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace NahimicSettingsWPFControls
{
    public class NSPreset
    {
        public const int NAME_MIN_LENGTH = 3;
        private string _name;
        public string Name
        {
            get { return _name; }
            set {
                    if (value != _name)
                    {
                        _name = value;
                    }
            }
        }
        public string FileName { get; set; }
        public bool IsDefault { get; set; }

        public NSPreset()
        {
            _name = "";
            FileName = "";
        }

        public NSPreset(string fileName)
        {
            FileName = fileName;
            Name = Path.GetFileNameWithoutExtension(fileName);

            if (!File.Exists(FileName))
            {
                FileStream stream = File.Create(FileName);
                StreamWriter writer = new StreamWriter(stream);
                writer.Write("<?xml version=\"1.0\" ?><nhBriveriaU7Settings><Settings></Settings></nhBriveriaU7Settings>\n");
                writer.Flush();
                writer.Close();
                writer.Dispose();
                stream.Close();
                stream.Dispose();
            }
        }

        public void RenameFile()
        {
            string directory = Path.GetDirectoryName(FileName);
            if (File.Exists(FileName))
            {
                string fileName = directory + "/" + Name + ".nsx";
                if (!File.Exists(fileName))
                {
                    System.IO.File.Move(FileName, fileName);
                }
                // FileName is updated even when a file with the target name already exists and the
                // move is skipped. For example, renaming to "Rock" when Rock.nsx is already
                // present leaves the old file where it was and points the preset at the existing
                // Rock.nsx.
                FileName = fileName;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class NSPresetList : ObservableCollection<NSPreset>
    {
        public NSPresetList() : base() { }
    }
}
