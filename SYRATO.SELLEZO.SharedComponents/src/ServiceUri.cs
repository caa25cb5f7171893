namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;

    /// <summary>
    /// One published service address: the contract's type name and a builder over its URI, so the
    /// collector can put the server's IP in.
    /// </summary>
    public class ServiceUri
    {
        public ServiceUri(string contractTypeName, Uri uri)
        {
            ContractTypeName = contractTypeName;
            UriBuilder = new UriBuilder(uri);
        }

        public string ContractTypeName { get; }

        public UriBuilder UriBuilder { get; }
    }
}
