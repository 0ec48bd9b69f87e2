// Stand-in for Windows Script Host's shortcut library (IWshRuntimeLibrary, a COM library).
// There is no COM here: Save writes the shortcut as a small text file holding its values.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshSpecialFolders SpecialFolders = new WshSpecialFolders();

        public object CreateShortcut(string caminho)
        {
            return new IWshShortcut(caminho);
        }
    }

    public class WshSpecialFolders
    {
        // A special folder by its name, such as "Desktop", made when missing.
        public object Item(ref object nome)
        {
            string pasta = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), (string)nome));
            Directory.CreateDirectory(pasta);
            return pasta;
        }
    }

    public class IWshShortcut
    {
        private readonly string caminho;
        public string Description = "";
        public string Hotkey = "";
        public string TargetPath = "";
        public string WorkingDirectory = "";

        public IWshShortcut(string caminho)
        {
            this.caminho = caminho;
        }

        public void Save()
        {
            File.WriteAllLines(caminho, new[] { "Description=" + Description, "Hotkey=" + Hotkey, "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory });
        }
    }
}
