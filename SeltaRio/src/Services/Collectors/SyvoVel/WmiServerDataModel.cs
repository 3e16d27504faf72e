/*
 * Holds one server's UUID, address and credentials. Newtonsoft requires "ServerUuid" and "Address"
 * in JSON, while Username and Password may be absent.
 */
using System;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class WmiServerDataModel
    {
        [Newtonsoft.Json.JsonProperty("ServerUuid", Required = Newtonsoft.Json.Required.Always)]
        public Guid Uuid
        {
            get; set;
        }

        [Newtonsoft.Json.JsonProperty("Address", Required = Newtonsoft.Json.Required.Always)]
        public string ServerAddress
        {
            get;set;
        }

        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
    }
}
