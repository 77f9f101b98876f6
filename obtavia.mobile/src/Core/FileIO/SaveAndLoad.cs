/*
 * Lists a folder's files and returns an empty list when the folder does not exist.
 */
namespace obtavia.mobile.Core.FileIO;

public class SaveAndLoad : ISaveAndLoad
{
    public IEnumerable<string> GetFileNames(string folder) => Directory.Exists(folder) ? Directory.GetFiles(folder) : [];
}
