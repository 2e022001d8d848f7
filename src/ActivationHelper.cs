/*
 * Builds one identifier for this machine and checks an XML activation file in the common
 * application data folder for a record that matches it. The identifier joins the machine SID with
 * the operating system's serial number and install date, then hashes the text with SHA-1. A record
 * is accepted when its hash equals that identifier and its signature equals the hash combined byte
 * by byte with a fixed repeating key. The constructor must gather identifiers before it reads the
 * file, because validation compares records against that list; WriteActivationInfo saves new
 * records and checks again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace HumanJapaneseClient
{
    public class ActivationHelper
    {
        // Signature key
        private static byte[] signatureKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Filled only by GetMachineIdentifiers, which adds exactly one 20-byte SHA-1 digest per
        /// construction.
        /// </summary>
        private List<byte[]> hashedMachineIdentifiers;

        // SHA1CryptoServiceProvider instance to use in subsequent calls to HashString
        private SHA1CryptoServiceProvider sha1;

        public bool IsActivated
        {
            get { return isActivated; }
        }

        private bool isActivated = false;

        public List<byte[]> HashedMachineIdentifiers
        {
            get { return hashedMachineIdentifiers; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the path is set before the
        /// constructor first reads the file.
        /// </summary>
        private string activationFilePath = Application.CommonAppDataPath + @"\hj-activation.xml";

        public ActivationHelper()
        {
            this.hashedMachineIdentifiers = new List<byte[]>();
            this.sha1 = new SHA1CryptoServiceProvider();
            // Must come before the activation check, or the identifier list would be empty and no
            // record could match.
            this.GetMachineIdentifiers();
            if (this.ValidActivationRecordIsPresent())
                this.isActivated = true;
        }

        private void GetMachineIdentifiers()
        {
            string uniqueID = "";
            // If the SID lookup throws, uniqueID keeps its initial value and only the WMI values
            // below contribute.
            try
            {
                uniqueID = HumanJapanese.engine.MachineSidHelper.MachineSid;
            }
            catch (Exception) { }

            ManagementObjectSearcher searcher = new
                ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            // Each operating system instance appends its serial number, then an underscore and the
            // install date, so a SID "S" with serial "ABC" and install date "X" gives "SABC_X".
            foreach (ManagementObject hd in searcher.Get())
            {
                if (hd["SerialNumber"] != null)
                    uniqueID += hd["SerialNumber"].ToString();
                if (hd["InstallDate"] != null)
                    uniqueID += "_" + hd["InstallDate"].ToString();
            }

            // All parts are hashed together as one string, so a change to any one of them changes
            // the single stored identifier.
            byte[] hashed = this.HashString(uniqueID);
            this.hashedMachineIdentifiers.Add(hashed);
        }

        /*
        <?xml version="1.0"?>
        <activation>
          <item>
            <h></h>
            <s></s>
          </item>
        </activation>
        */
        public void WriteActivationInfo(string[] hashedMachineIdentifiers, string[] signedMachineIdentifiers)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<activation>");
            // The loop follows the length of the first array, so signedMachineIdentifiers must be
            // at least as long, or indexing it throws IndexOutOfRangeException.
            for (int i = 0; i < hashedMachineIdentifiers.Length; i++)
            {
                sb.Append("<item>");
                sb.Append("<h>" + hashedMachineIdentifiers[i] + "</h>");
                sb.Append("<s>" + signedMachineIdentifiers[i] + "</s>");
                sb.Append("</item>");
            }
            sb.Append("</activation>");
            // Replaces any existing file completely, so earlier records are lost.
            System.IO.File.WriteAllText(this.activationFilePath, sb.ToString());
            // The check rereads the file just written, so isActivated turns true only if the new
            // content validates; nothing here sets it back to false.
            if (this.ValidActivationRecordIsPresent())
                this.isActivated = true; // in case they activated while we're running
        }

        private bool ValidActivationRecordIsPresent()
        {
            if (File.Exists(this.activationFilePath))
            {
                // activation file found
                XmlTextReader textReader = null;
                StreamReader streamReaderOnTheXmlFile = null;
                try
                {
                    streamReaderOnTheXmlFile = new StreamReader(this.activationFilePath);
                    textReader = new XmlTextReader(streamReaderOnTheXmlFile);
                    // With no resolver, the reader fetches no external resources named in the
                    // file.
                    textReader.XmlResolver = null;
                    // Dropping whitespace nodes lets the single Read after an <h> or <s> start tag
                    // land directly on its text.
                    textReader.WhitespaceHandling = WhitespaceHandling.None;

                    while (textReader.Read())
                    {
                        if (textReader.LocalName == "item" && textReader.NodeType == XmlNodeType.Element)
                        {
                            // (work with <item>)
                            string hashedMachineIdentifierBase64 = null;
                            string signedMachineIdentifierBase64 = null;
                            while (textReader.Read())
                            {
                                if (textReader.LocalName == "item" && textReader.NodeType == XmlNodeType.EndElement)
                                {
                                    // step out of the item element
                                    break;
                                }
                                else if (textReader.LocalName == "h" && textReader.NodeType == XmlNodeType.Element)
                                {
                                    textReader.Read(); // value
                                    hashedMachineIdentifierBase64 = textReader.Value;
                                }
                                else if (textReader.LocalName == "s" && textReader.NodeType == XmlNodeType.Element)
                                {
                                    textReader.Read(); // value
                                    signedMachineIdentifierBase64 = textReader.Value;
                                }
                            }
                            // If an item has no <h> or <s>, the null value makes FromBase64String
                            // throw; the catch below then returns false, and later items are never
                            // examined.
                            byte[] hashed = Convert.FromBase64String(hashedMachineIdentifierBase64);
                            byte[] signed = Convert.FromBase64String(signedMachineIdentifierBase64);

                            if (this.IsValidActivationCode(hashed, signed))
                            {
                                // Returns on the first item that validates; the finally block
                                // still closes the reader.
                                return true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (textReader != null)
                        textReader.Close();
                }
            }
            return false;
        }

        /*
        * Returns true if it is found in the list of hashedMachineIdentifiers and the signature matches what we expect.
        */
        public bool IsValidActivationCode(byte[] hashed, byte[] signed)
        {
            // The record's hash must equal one of this machine's identifiers, so a record made for
            // another machine fails here whatever its signature.
            foreach (byte[] activation in this.hashedMachineIdentifiers)
            {
                if (this.ByteArraysAreEquivalent(activation, hashed))
                {
                    // The expected signature is recomputed from the record's own hash and compared
                    // byte for byte with the stored one.
                    byte[] resign = this.Sign(hashed);
                    if (this.ByteArraysAreEquivalent(signed, resign))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /*
        * Compare data to ensure equivalence
        */
        private bool ByteArraysAreEquivalent(byte[] a, byte[] b)
        {
            // Checking lengths first keeps the loop's indexing of b in range.
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        // Produces a hashed "key" out of whatever input is used
        // Note that the character encoding of the input data is assumed to be Unicode
        private byte[] HashString(string str)
        {
            // Encoding.Unicode gives UTF-16 little-endian, two bytes per character, so the same
            // text always yields the same digest.
            byte[] data = Encoding.Unicode.GetBytes(str);
            byte[] result = this.sha1.ComputeHash(data);
            return result;
        }

        private byte[] Sign(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // The key repeats through the modulo: with a 16-byte key and a 20-byte digest,
                // byte 16 uses key byte 0 and byte 19 uses key byte 3.
                result[i] = (byte)(data[i] ^ ActivationHelper.signatureKey[i % ActivationHelper.signatureKey.Length]);
            }
            return result;
        }
    }
}
