using System;

namespace Connectivity.Request.Runtime.Services
{
    /// <summary>
    /// A named value that a service exposes to the requests that call it.
    /// </summary>
    public class RequestServiceProperty
    {
        public RequestServiceProperty(String name, String value)
        {
            Name = name;
            Value = value;
        }

        public String Name { get; private set; }

        public String Value { get; private set; }
    }
}
