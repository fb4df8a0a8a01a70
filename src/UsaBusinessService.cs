/*
 * Stores each named text as one file in a folder resolved against the current working directory.
 */
using System.IO;

namespace Telbeno.Lmo.UsaService
{
    public class UsaBusinessService : IUsaBusinessService
    {
        private static string storageFolder = "UsaStorage";

        public void Save(string name, string content)
        {
            Directory.CreateDirectory(storageFolder);
            File.WriteAllText(Path.Combine(storageFolder, name), content);
        }

        public string Load(string name)
        {
            // Loading a name that was never saved throws, since no file exists for it.
            return File.ReadAllText(Path.Combine(storageFolder, name));
        }
    }
}
