/*
 * Reads review entries from an XML file into a list of immutable items. The constructor opens the
 * file and hands the reader to Unpack. Its finally block closes both readers, even when parsing
 * throws.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace HumanJapaneseClient.engine
{
    public class ReviewManager
    {
        List<ReviewItem> reviewItems;
        /// <summary>
        /// This returns the manager's own list, so changes made by a caller show up here.
        /// </summary>
        public List<ReviewItem> AllItems { get { return reviewItems; } }

        public ReviewManager(string path)
        {
            reviewItems = new List<ReviewItem>();

            StreamReader streamReader = null;
            XmlTextReader reader = null;
            
            try
            {
                streamReader = new StreamReader(path);
                reader = new XmlTextReader(streamReader);
                // With no resolver, external resources such as DTDs are not fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                Unpack(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (streamReader != null)
                    streamReader.Close();
            }
        }

        public void Unpack(XmlTextReader reader)
        {
            while (reader.Read())
            {
                // Every "review" element at any depth becomes an item, in document order, and all
                // other nodes are skipped. A missing width or height makes int.Parse throw. That
                // exception leaves the constructor, so no manager is created.
                if (reader.LocalName == "review" && reader.NodeType == XmlNodeType.Element)
                {
                    string id = reader.GetAttribute("id");
                    string name = reader.GetAttribute("name");
                    string url = reader.GetAttribute("url");
                    int width = int.Parse(reader.GetAttribute("width"));
                    int height = int.Parse(reader.GetAttribute("height"));

                    ReviewItem reviewItem = new ReviewItem(id, name, url, width, height);
                    reviewItems.Add(reviewItem);
                }
            }
        }
    }

    /// <summary>
    /// Holds one review entry's attributes, which cannot change after construction.
    /// </summary>
    public class ReviewItem
    {
        string id;
        string name;
        string url;
        int width;
        int height;

        public string ID { get { return id; } }
        public string Name { get { return name; } }
        public string Url { get { return url; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        public ReviewItem(string id, string name, string url, int width, int height)
        {
            this.id = id;
            this.name = name;
            this.url = url;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The text form is just the name, for example when an item is shown in a list.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
