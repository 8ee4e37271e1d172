using System;
using System.Security.Permissions;

namespace Connect.Exceptions
{
    /// <summary>
    ///	Base class for service exceptions that carry an error code and parameters.
    /// </summary>
    public abstract class ServiceException : System.Exception
    {
        /// <summary>
        /// Gets and Sets exception Code
        /// </summary>
        public Enum Code
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and Sets exception Params
        /// </summary>
        public string[] Params
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the Exception message id as when it was instance created by code.
        /// </summary>
        public string MessageId
        {
            get { return m_msgid; }
        }

        /// <summary>
        /// Taken once per instance from UTC ticks at construction, so two exceptions made within
        /// the same clock tick share one id; it is never reset after that.
        /// </summary>
        private string m_msgid = System.DateTime.Now.ToUniversalTime().Ticks.ToString();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ServiceException()
        {
        }

        /// <summary>
        /// Constructor takes ErrorCode as arguments
        /// </summary>
        /// <param name="code"></param>
        public ServiceException(Enum code)
            : this(code, new string[0])
        {
        }

        /// <summary>
        /// Constructor takes Error Code and inner exception as argument
        /// </summary>
        /// <param name="code"></param>
        /// <param name="e"></param>
        public ServiceException(Enum code, System.Exception e)
            : this(code, new string[0], e)
        {
        }

        /// <summary>
        /// Constructor takes Error COde and string list as Params argument
        /// </summary>
        /// <param name="code"></param>
        /// <param name="parms"></param>
        public ServiceException(Enum code, string[] parms)
            : base(ConstructMessage(code, parms))
        {
            // Code and Params are set only after the message is built; a later change to either
            // leaves the message text as it was.
            Code = code;
            // The array is stored as it was passed in, not copied.
            Params = parms;
        }


        /// <summary>
        /// Constructor take Error Code - Params and Inner Exception as arguments
        /// </summary>
        /// <param name="code"></param>
        /// <param name="parms"></param>
        /// <param name="e"></param>
        public ServiceException(Enum code, string[] parms, System.Exception e)
            : base(ConstructMessage(code, parms), e)
        {
            // Mirrors the constructor without an inner exception, so both overloads keep Code and
            // Params in step with the message.
            Code = code;
            Params = parms;
        }

        /// <summary>
        /// Construct Exception Message
        /// </summary>
        /// <param name="code"></param>
        /// <param name="parameters"></param>
        /// <returns>string</returns>
        public static string ConstructMessage(Enum code, string[] parameters)
        {
            // Builds "name [number] (details)"; for InvalidPath with "x" and "y" this is
            // "InvalidPath [103] (x, y)". With no details, a trailing space remains after the
            // bracket.
            return (string.Format("{0} [{1}] {2}", code, Convert.ToInt32(code), ConstructParamsMessage(parameters)));
        }

        /// <summary>
        /// Construct Exception Parameter String
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>string</returns>
        public static string ConstructParamsMessage(string[] parameters)
        {
            // Null and empty arrays both give an empty string, so the message carries no "()" in
            // either case.
            if (parameters == null || parameters.Length == 0)
            {
                return string.Empty;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder("(");
            foreach (string s in parameters)
            {
                // The builder already holds "(", so a length above 1 means a value has been
                // written and a separator is needed. An empty first value adds nothing, so the
                // next value gets no separator in front of it.
                if (sb.Length > 1)
                {
                    sb.Append(", ");
                }
                // A null entry appends nothing and leaves an empty slot in the list.
                sb.Append(s);
            }
            sb.Append(")");
            return sb.ToString();
        }

    }

    /// <summary>
    /// Indexing Service Exception 
    /// </summary>
    public class IndexingServiceException : ServiceException
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public IndexingServiceException()
        {
        }

        /// <summary>
        /// Constructor accept Indexing Service error Code and parameters
        /// </summary>
        /// <param name="errorCode">IndexingServiceError</param>
        /// <param name="errorParams">string parameters</param>
        public IndexingServiceException(IndexingServiceError errorCode, params string[] errorParams)
            : base(errorCode, errorParams)
        {
        }

        /// <summary>
        /// Constructor accept Indexing Service error Code and parameters as well as inner exception
        /// </summary>
        /// <param name="errorCode">IndexingServiceError</param>
        /// <param name="e">System.Exception</param>
        /// <param name="errorParams">string parameters</param>
        public IndexingServiceException(IndexingServiceError errorCode, System.Exception e, params string[] errorParams)
            : base(errorCode, errorParams, e)
        {
            
        }

        /// <summary>
        /// This property override the base exception message string.
        /// </summary>
        public override string Message
        {
            get
            {
                // The default constructor never sets Code, so it falls back to the base message.
                if (Code == null)
                {
                    return base.Message;
                }
                // Replaces the formatted text stored by the base constructor, so the detail values
                // never appear in Message, only the code. Example: NotExistPath gives
                // "IndexingServiceErrCodes:102:NotExistPath".
                return "IndexingServiceErrCodes:" + Convert.ToInt32(Code).ToString() + ":" + Code.ToString();
            }
        }
    }

    /// <summary>
    /// IndexingServiceError enumeration
    /// </summary>
    public enum IndexingServiceError
    {
        /// <summary>
        /// Start of Indexing Service Error messages
        /// </summary>
        UnsupportedOS = 100,
        /// <summary>
        /// The numbers are part of the message text, so existing values should not be renumbered.
        /// </summary>
        UnsupportedPath = 101,
        NotExistPath = 102,
        InvalidPath = 103,
        NotManagedShare = 104,
        ManagedShareExists = 105,
        NotSupportedParentManagedShares = 106,
        NotSupportedChildManagedShares = 107,
        ManagedShareUsesMappedDrive = 108,
        InvalidUNCPath = 109,
        NotMappedPath = 110,
        UnResolvedUNCPath = 111,
        NotExistLocation = 112,
        ExistLocation = 113,
        ManagedLocation = 114,
        NotExistRootFolderLocation = 115,
        NotExistObject = 116,
        JobTypeNotFound = 117,
        JobConstructorNotFound = 118,
        JobConstructorFailed = 119,
        InvalidObjectPath = 120,
        InvalidParentObjectId = 121,
        InvalidObjectId = 122,
        NotRootObject = 123,
        CreateDuplicateObject = 124,
        CreateViaUpdateDuplicateObject = 125,
        DuplicateSnapshotPathExists = 126,
        IndexerRequiresProperty = 127,
        UnknownSearchOperator = 128,

        /// <summary>
        /// Values are consecutive from 100; a new reason should take the next free number.
        /// </summary>
        UnexpectedDatabase = 129,

        DeepIndexFailed = 130,

        InvalidVolumeFormat = 131,

        DecentMaximumSizeOrZeroRequired = 132,

        DecentAllocationDeltaOrZeroRequired = 133,

        GreaterAllocationDeltaRequired = 134,

        NoConnectionAvaliable = 135,

        ServiceNameSpaceMismatch = 136,

        ServiceUnknownAction = 137,
        DiskNotLocal = 138,
        InvalidRootPath = 139,
        UnknownException = 140,

        RemoteRequestDeniedToPrivateVDrive = 141,

        ParentFolderAlreadyManaged = 142,

        LocaleMismatch = 143
    }

}
