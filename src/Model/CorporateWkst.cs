/*
 * Defines the validation server's workstation record: an abstract data row with display name and
 * keys, plus an empty concrete CorporateWkst.
 */
using IdeaBlade.Persistence;

namespace Model
{
    /// <summary>
    /// A corporation's workstation as the validation server holds it.
    /// </summary>
    public abstract class CorporateWkstDataRow
    {
        public static readonly EntityColumn IdEntityColumn = new EntityColumn("Id");
        /// <summary>
        /// Like IdEntityColumn, this is an EntityColumn of the kind RdbQuery.AddClause filters on.
        /// </summary>
        public static readonly EntityColumn CorporateIdEntityColumn = new EntityColumn("CorporateId");

        public long Id { get; set; }
        public string DisplayName { get; set; }
        public string ValidationKey { get; set; }
        public string ClearKey { get; set; }
    }

    public class CorporateWkst : CorporateWkstDataRow
    {
    }
}
