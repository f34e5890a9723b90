using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FennoTra {
    class Program {
        private static string site_root = @"D:\www\werg";
        private static string system_path = @"/system";
        private static string updates_file = @"/system/update/updates.xml";
        private static List<string> arPaths = new List<string>();
        private static Dictionary<string, string> arFiles = new Dictionary<string,string>();
        private static List<string> arExclude = new List<string>();

        static void Main(string[] args) {
            
            if (args.Length == 1 && args[0].Length > 0) {
                site_root = args[0];
            }
            
            string strExclude;
            StreamReader readExclude = new StreamReader("exclude.txt");
            while ((strExclude = readExclude.ReadLine()) != null) {
                if (strExclude.Length > 0) {
                    arExclude.Add(strExclude);
                }
            }
            readExclude.Close();

            arPaths.Add(site_root + system_path);
            foreach (string path in GetDirs(site_root + system_path)) {
                arPaths.Add(path);
            }

            Dictionary<string,string> tmpDictFiles;
 
            foreach(string path in arPaths) {

                tmpDictFiles = GetFiles(path);

                foreach(KeyValuePair<string, string> file in tmpDictFiles) {
                    arFiles.Add(file.Key, file.Value);
                }
            }
            
            
            if (SaveXML(arFiles)) {
                Console.WriteLine("Файл обновлений записан [" + DateTime.Now.ToString() + "]");
            } else {
                Console.WriteLine("Ошибка при записи файла обновлений [" + DateTime.Now.ToString() + "]");
            }
            Console.Read();
        }

        static List<string> GetDirs(string path) {

            List<string> retDirs = new List<string>();
            
            string[] dirs = Directory.GetDirectories(path);
            foreach (string childDir in dirs) {
                if (NotExcluded(childDir)) {
                    retDirs.Add(childDir);
                    foreach (string childsChildDir in GetDirs(childDir)) {
                        retDirs.Add(childsChildDir);
                    }
                }
            }
            return retDirs;
        }

        static Dictionary<string, string> GetFiles(string path) {
            
            Dictionary<string, string> retFiles = new Dictionary<string, string>();
            
            string lastWriteTime;
            string[] allFiles = Directory.GetFiles(path);
            foreach (string filePath in allFiles) {
                lastWriteTime = File.GetLastWriteTime(filePath).ToString();
                retFiles.Add(filePath, lastWriteTime);
            }
            return retFiles;
        }

        static bool NotExcluded(string dirName) {
            foreach (string excludeItem in arExclude) {
                if (dirName.IndexOf(excludeItem) != -1) {
                    return false;
                }
            }
            return true;
        }

        static bool SaveXML(Dictionary<string, string> filePathAndDate) {
            string strTmpPath;
            int inc = 0;

            using (XmlWriter xmlWriter = XmlWriter.Create(site_root + updates_file)) {
                xmlWriter.WriteStartElement("Update");
                xmlWriter.WriteStartElement("UpdateSign");
                xmlWriter.WriteAttributeString("version", "0.1");
                xmlWriter.WriteAttributeString("date", DateTime.Now.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Files");
                
                foreach(KeyValuePair<string, string> file in filePathAndDate) {
                    strTmpPath = file.Key.Substring(site_root.Length).Replace(@"\", "/");
                    xmlWriter.WriteStartElement("File");
                    inc++;
                    xmlWriter.WriteAttributeString("id", inc.ToString());
                    xmlWriter.WriteAttributeString("name", strTmpPath);
                    xmlWriter.WriteAttributeString("date", file.Value);

                    xmlWriter.WriteEndElement();
                }
              
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            return true;
        }
        
    }
}
