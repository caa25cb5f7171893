/*
 * Permission data contract with id, name, default value, application id and path. ToString writes
 * every property as Name=value pairs on one line, for example "Id=… Name=Read DefaultValue=False
 * ApplicationId=3 Path=/x".
 */
using System;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class Permission
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public bool DefaultValue
        {
            get;
            set;
        }

        public int ApplicationId
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"Id={Id} Name={Name} DefaultValue={DefaultValue} ApplicationId={ApplicationId} Path={Path}";
        }
    }
}
