using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace HumanJapaneseClient.engine
{
    /// <summary>
    /// Loads reference entries from an XML file into one map keyed by each entry's id attribute,
    /// then answers exact and prefix lookups against those keys.
    /// </summary>
    public class ReferenceItemManager
    {
        public const int MaxSearchResults = 15;
        /// <summary>
        /// Keys are stored exactly as written in the file, while both searches trim and lower-case
        /// the query, so only ids already in lower case can be found.
        /// </summary>
        private Dictionary<string, ReferenceItem> terms;

        public ReferenceItemManager(String path)
        {
            this.terms = new Dictionary<string, ReferenceItem>();

            XmlTextReader reader = null;
            StreamReader textReader = null;
            try
            {
                textReader = new StreamReader(path);
                reader = new XmlTextReader(textReader);
                // With no resolver, the reader does not fetch external DTDs or entities named by
                // the file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    // Every start element at any depth is checked, and the attributes are read
                    // while the reader still sits on that element.
                    if (reader.LocalName == "di" && reader.NodeType == XmlNodeType.Element)
                        ReadDictionaryItem(reader);
                    if (reader.LocalName == "term" && reader.NodeType == XmlNodeType.Element)
                        ReadReferenceTerm(reader);
                }
            }
            finally
            {
                // Runs even when reading throws, so the file is closed whether parsing succeeds or
                // not.
                if (textReader != null)
                {
                    textReader.Close();
                    textReader.Dispose();
                }
                if (reader != null)
                    reader.Close();
            }
        }

        private void ReadReferenceTerm(XmlTextReader reader)
        {
            String id = reader.GetAttribute("id");
            String title = reader.GetAttribute("title");
            String meaning = reader.GetAttribute("meaning");

            ReferenceItem item = new ReferenceItem(id, title, meaning);
            // A later entry with the same id replaces the earlier one. An entry without an id
            // gives a null key, and the indexer then throws, which aborts loading.
            terms[id] = item;
        }

        private void ReadDictionaryItem(XmlTextReader reader)
        {
            String id = reader.GetAttribute("id");
            String title = reader.GetAttribute("title");
            String meaning = reader.GetAttribute("meaning");
            String part = reader.GetAttribute("part");

            DictionaryReferenceItem item = new DictionaryReferenceItem(id, title, meaning, part);
            terms[id] = item;
        }

        public ReferenceItem SearchExact(String query)
        {
            // For example, "  Neko " becomes "neko" before the lookup.
            query = query.Trim().ToLower();
            if (terms.ContainsKey(query))
                return terms[query];
            else
                return null;
        }

        /// <summary>
        /// Returns up to MaxSearchResults entries whose key starts with the query, in the
        /// dictionary's enumeration order. An empty query matches every key, so it yields the first
        /// 15.
        /// </summary>
        public ReferenceItem[] SearchNear(String query)
        {
            List<ReferenceItem> list = new List<ReferenceItem>();
            query = query.Trim().ToLower();
            
            int resultCount = 0;
            foreach(String term in terms.Keys)
            {
                if (term.StartsWith(query))
                {
                    list.Add(terms[term]);
                    resultCount++;
                    if (resultCount >= MaxSearchResults)
                        break;
                }
            }
            return list.ToArray();
        }
    }

    public class ReferenceItem
    {
        private String id;
        private String title;
        private String meaning;

        public String ID { get { return id; } }
        public String Title { get { return title; } }
        public String Meaning { get { return meaning; } }

        public ReferenceItem(String id, String title, String meaning)
        {
            this.id = id;
            this.title = title;
            this.meaning = meaning;
        }
        
    }

    /// <summary>
    /// Stored in the same map as plain entries, so callers can tell the two apart only by type.
    /// </summary>
    public class DictionaryReferenceItem : ReferenceItem
    {
        private String part;
        public String PartOfSpeech { get { return part; } }

        public DictionaryReferenceItem(String id, String title, String meaning, String part)
            : base(id, title, meaning)
        {
            this.part = part;
        }
    }
}
