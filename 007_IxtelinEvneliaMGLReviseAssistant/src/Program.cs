/*
 * Deletes the game list XML in the shared application-data folder when its recorded version is
 * 1.0.37 or lower, and leaves newer files in place.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Ixtelin.Evnelia.MGLReviseAssistant
{
    class Program
    {
        static void Main(string[] args)
        {
            var commonPath = string.Format(@"{0}\Ixtelin\GameScanner", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

            var xmlFile = string.Format(@"{0}\MasterGameList.xml", commonPath);

            try
            {
                if (File.Exists(xmlFile))
                {
                    XDocument xmlDoc = XDocument.Load(xmlFile);

                    // If any of these elements is missing, the null result throws, and the empty
                    // catch ends the run with the file kept.
                    var version = xmlDoc.Element("GameSignatureList").Element("GameListInfo").Element("Version");
                    Version fileVersion = Version.Parse(version.Value);
                    Version lastOutdatedVersion = new Version("1.0.37");
                    // Versions compare part by part, so 1.0.36 and 1.0.37 are deleted while 1.0.38
                    // is kept.
                    if (fileVersion <= lastOutdatedVersion)
                    {
                        File.Delete(xmlFile);
                    }
                }
            }
            catch
            {
                
            }
        }
    }
}
