/*
 * Holds an instance id, a username and an expiry time as public fields.
 */
using System;

namespace BrivaVan.Models.WebService
{
    public class UserAuthTokenDecrypt
    {
        public int InstanceId;
        public string Username;
        public DateTime ExpiaryDateTime;
    }
}
