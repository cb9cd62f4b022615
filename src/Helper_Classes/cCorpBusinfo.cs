/*
 * Reads corpBusinfo.dat by XML-deserializing it into CorpBusinfo. It returns the result only when
 * there is at least one workstation. Any exception, such as a missing file, non-XML text or a
 * different root element, gives null, so callers need only check for null.
 */
using Model;
using System.IO;
using System.Xml.Serialization;

namespace Validation.Helper_Classes
{
    public static class cCorpBusinfo
    {
        /// <summary>
        /// Reads corpBusinfo.dat. Returns null when it is not a business-info file holding a workstation.
        /// </summary>
        public static CorpBusinfo CheckBusinfo(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    CorpBusinfo aBusinfo = (CorpBusinfo)new XmlSerializer(typeof(CorpBusinfo)).Deserialize(stream);
                    // A root with no Workstation elements gives a null or empty array, and both
                    // count as no business info.
                    if (aBusinfo.Workstation == null || aBusinfo.Workstation.Length == 0)
                    {
                        return null;
                    }
                    return aBusinfo;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
