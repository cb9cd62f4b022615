/*
 * Defines the validation server's corporation record: an abstract data row holding the fields and
 * an EntityColumn for Id, plus an empty concrete CorporateInfo.
 */
using IdeaBlade.Persistence;

namespace Model
{
    /// <summary>
    /// A corporation as the validation server holds it.
    /// </summary>
    public abstract class CorporateInfoDataRow
    {
        /// <summary>
        /// This is the column handle type that RdbQuery.AddClause takes when filtering on Id.
        /// </summary>
        public static readonly EntityColumn IdEntityColumn = new EntityColumn("Id");

        public long Id { get; set; }
        public string CorporateName { get; set; }
        public string OwnerName { get; set; }
        public string ActivateCode { get; set; }
        public string RemoteBaseUrl { get; set; }
    }

    public class CorporateInfo : CorporateInfoDataRow
    {
    }
}
