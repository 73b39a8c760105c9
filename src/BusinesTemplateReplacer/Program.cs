/*
 * Rewrites the .phpr XML templates under a directory tree so that they hold no connection details.
 * Main passes its single argument to Replacer.process, which recurses through the tree and handles
 * each directory's files before its subdirectories. In each matching file, the listed connection
 * elements are blanked and two path elements get ##…## tokens. The result is written beside the
 * source under a new name, so the input file is never changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BusinesTemplateReplacer
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any other argument count only prints the usage text, and nothing is processed.
            if (args.Length == 1)
            {
                Replacer replacer = new Replacer();
                replacer.process(args[0]);
            }
            else
            {
                Console.WriteLine("Usage: ");
                Console.WriteLine("BusinesTemplateReplacer.exe <target path>");
            }
        }
    }

    class Replacer
    {
        public void process(String root)
        {
            DirectoryInfo di = new DirectoryInfo(root);
            handleDirectory(di);
        }

        protected Boolean isDirSkipped(DirectoryInfo dirInfo)
        {
            // Names are lowercased first, so ".SVN" is skipped as well.
            return (dirInfo.Name.ToLower() == ".") || (dirInfo.Name.ToLower() == "..") || (dirInfo.Name.ToLower() == ".svn");
        }

        private void handleDirectory(DirectoryInfo dir)
        {
            foreach (FileInfo file in dir.GetFiles())
            {
                // The extension match ignores case, so "A.PHPR" qualifies, but the ".phprt"
                // outputs from earlier runs do not.
                if (file.Extension.ToLower() == ".phpr")
                {
                    handleFile(file);
                }
            }

            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                if (!isDirSkipped(subDir))
                {
                    handleDirectory(subDir);
                }
            }
        }

        private void handleFile(FileInfo file)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities that the file references are not fetched
            // while it loads.
            doc.XmlResolver = null;
            doc.Load(file.FullName);

            // remove connection info
            List<String> elementsToEmpty = new List<String>(){
                "m_strConnectInfo1",
                "m_strConnectInfo2",
                "m_strConnectInfo3",
                "m_strConnectInfo4",
                "m_strConnectInfo5",
                "m_strConnectInfo6",
                "m_strConnectInfo7",
                "m_strODBCString",
                "m_strCacheConnString",
                "m_strODBCUID",
                "m_strODBCPWD"
            };

            foreach (string elementName in elementsToEmpty)
            {
                XmlNodeList emptyNodes = doc.GetElementsByTagName(elementName);
                if (emptyNodes.Count > 0)
                {
                    // Only the first element of each name is cleared. Later duplicates keep their
                    // text, and absent names are ignored.
                    emptyNodes[0].InnerText = String.Empty;
                }
            }

            // replace with tokens
            Dictionary<String, String> replacements = new Dictionary<String, String>(){
                { "m_strConnectionString", "##strConnectionString##" },
                { "m_strOutputDir", "##strOutputDir##" }
            };

            foreach (KeyValuePair<String, String> pair in replacements)
            {
                XmlNodeList nodes = doc.GetElementsByTagName(pair.Key);
                if (nodes.Count > 0)
                {
                    nodes[0].InnerText = pair.Value;
                }
            }

            // The output goes to a new name, so "site.phpr" becomes "site.phprt", and any existing
            // file of that name is overwritten.
            doc.Save(file.FullName + "t");
        }
    }
}
