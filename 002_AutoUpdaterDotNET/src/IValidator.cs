using System.Xml;

namespace AutoUpdaterDotNET
{
    /// <summary>
    /// to validate message is valid
    /// </summary>
    public interface IValidator
    {
        bool IsValid(XmlDocument xmlDocument);
        bool IsValid(string filePath);
    }
}
