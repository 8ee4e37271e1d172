/*
 * Maps error code strings to description text loaded once from a resource set in this assembly.
 * The static constructor fills the shared dictionary before any use of the class, and
 * GetErrorCodeDescription only reads from it.
 */
namespace elraRo.Client.ServiceException
{
    using System.Collections.Generic;
    using System.Resources;
    using System.Collections;
    using System.Reflection;
    using System.Globalization;

    public class ServiceExceptionParser
    {
        private static Dictionary<string, string> m_errorCodeDescriptions;

        private static void LoadErrorCodeDescriptions()
        {
            m_errorCodeDescriptions = new Dictionary<string,string>();

            ResourceManager rm = new ResourceManager("ServiceExceptionParser.Error_Code_Descriptions", Assembly.GetExecutingAssembly());
            // Asks for the current UI culture's set, falling back through parent cultures when
            // that culture has none.
            ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            string errorCode;
            string errorCodeDescription;

            foreach (DictionaryEntry errorCodeDescriptionResource in rs)
            {
                errorCode = (string)errorCodeDescriptionResource.Key;
                errorCodeDescription = (string)errorCodeDescriptionResource.Value;
                // Codes whose description is null or empty are left out, so looking them up later
                // fails.
                if (string.IsNullOrEmpty(errorCodeDescription) == false) { m_errorCodeDescriptions.Add(errorCode, errorCodeDescription); }
            }
        }




        /// <summary>
        /// Prevent instantiation.
        /// </summary>
        private ServiceExceptionParser()
        {
            return ;
        }


        /// <summary>
        /// Runs once, before the first call to GetErrorCodeDescription.
        /// </summary>
        static ServiceExceptionParser()
        {
            LoadErrorCodeDescriptions();
        }





        /// <summary>
        /// Return the description for this error code.
        /// </summary>
        /// <returns>
        /// The description of the error code.
        /// </returns>
        public static string GetErrorCodeDescription(string errorCode)
        {
            // An unknown or skipped code throws KeyNotFoundException, and a null code throws
            // ArgumentNullException.
            return (m_errorCodeDescriptions[errorCode]);
        }
    }
}
