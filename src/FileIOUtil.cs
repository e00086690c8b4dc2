/*
 * Reads and writes the JSON files in the streaming assets folder as SimpleJSON nodes. Reading a
 * missing file throws, so callers that may find none check File.Exists first and write defaults.
 */
using System.IO;

public static class FileIOUtil
{
    public static SimpleJSON.JSONNode ReadJsonFromFile(string path)
    {
        return SimpleJSON.JSON.Parse(File.ReadAllText(path));
    }

    public static void WriteJsonToFile(string path, SimpleJSON.JSONNode node)
    {
        File.WriteAllText(path, node.ToString());
    }
}
