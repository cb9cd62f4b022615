using System.Xml.Serialization;

namespace Model
{
    /// <summary>
    /// The contents of corpBusinfo.dat: the workstation's business info, stored as XML.
    /// </summary>
    public class CorpBusinfo
    {
        [XmlElement("Workstation")]
        public CorpBusinfoWorkstation[] Workstation { get; set; }
    }

    public class CorpBusinfoWorkstation
    {
        public string CorporateId { get; set; }
        public string CorporateName { get; set; }
        public string ActivateCode { get; set; }
        public string WorkstationId { get; set; }
        public string WorkstationName { get; set; }
        public string RemoteBaseUrl { get; set; }
    }
}
