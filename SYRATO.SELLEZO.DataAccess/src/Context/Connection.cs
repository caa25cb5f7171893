namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Connection
    {
        public string Name { get; set; }
        public string ConnectionString { get; set; }
        public int ApplicationId { get; set; }

        /// <summary>
        /// Set when this connection is the default for its database type; deleting the connection
        /// deletes that default too.
        /// </summary>
        public virtual DefaultConnection DefaultConnection { get; set; }
    }
}
