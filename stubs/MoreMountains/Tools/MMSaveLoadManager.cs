// Stand-in for MoreMountains.Tools' MMSaveLoadManager: objects saved as JSON files under persistentDataPath/MMData/<folder>/.
using System;
using System.IO;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMSaveLoadManager
    {
        const string BaseFolderName = "/MMData/";
        const string DefaultFolderName = "MMSaveLoadManager";

        /// <summary>The folder a save of that folder name lands in, ending with a slash.</summary>
        public static string DetermineSavePath(string folderName = DefaultFolderName) =>
            Application.persistentDataPath + BaseFolderName + folderName + "/";

        public static void Save(object saveObject, string fileName, string foldername = DefaultFolderName)
        {
            string path = DetermineSavePath(foldername);
            Directory.CreateDirectory(path);
            // Files are always written as indented JsonUtility text in this stub, while the
            // library's manager serializes to binary by default.
            File.WriteAllText(path + fileName, JsonUtility.ToJson(saveObject, true));
        }

        public static object Load(Type objectType, string fileName, string foldername = DefaultFolderName)
        {
            string file = DetermineSavePath(foldername) + fileName;
            if (!File.Exists(file)) return null;
            try { return JsonUtility.FromJson(File.ReadAllText(file), objectType); }
            catch (Exception e) { Debug.LogError("Failed to load file " + file + ": " + e.Message); return null; }
        }

        public static void DeleteSave(string fileName, string folderName = DefaultFolderName)
        {
            string file = DetermineSavePath(folderName) + fileName;
            if (File.Exists(file)) File.Delete(file);
        }

        public static void DeleteSaveFolder(string folderName = DefaultFolderName)
        {
            string path = DetermineSavePath(folderName);
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
    }
}
