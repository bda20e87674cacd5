using System.IO;

namespace GenericMessagingPlugin.Shared
{
    public interface ITextFileReader
    {
        string ReadAllText(string path);
        bool Exists(string path);
    }

    public class TextFileReader : ITextFileReader
    {
        public string ReadAllText(string path) => File.ReadAllText(path);

        public bool Exists(string path) => File.Exists(path);
    }
}
