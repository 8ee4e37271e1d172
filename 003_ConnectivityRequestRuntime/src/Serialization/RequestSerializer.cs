/*
 * Converts a request and its run data to and from one Request XML element: an Attributes header
 * with name, version and id, then Content holding Input, Exec and Output. On writing, the
 * request's XML arrives as a string and is spliced in raw with fixed indentation, and exceptions
 * caught earlier appear as ExMsg and ExType attributes in place of data. On reading, the header
 * selects a request through RequestResolver, the request parses its own input and, unless skipped,
 * its output, and the Exec data fills a RecordedRequestInstance. Writer and reader must agree
 * element for element, since children are read by position.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Xml;

using Connectivity.Request.Runtime.Attributes;
using Connectivity.Request.Runtime.Serialization;
using Connectivity.Request.Runtime.Util;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// Chooses whether GetWriteData asks the request for its input or its output XML.
    /// </summary>
    internal enum WriteDataEnum
    {
        Input = 0,
        Output = 1
    }

    internal class RequestSerializer
    {
        #region Data Members

        /// <summary>
        /// Element and attribute names of the recording format; writer and reader share these
        /// constants, so renaming one changes the format existing recordings were written in.
        /// </summary>
        private const string REQUEST_ELEMENT               = "Request";
        private const string REQUEST_INST_ID_ATTRIBUTE     = "InstId";
        private const string REQUEST_EXEC_TIME_ATTRIBUTE   = "ExecTime";
        private const string REQUEST_CONTENT_ELEMENT       = "Content";
        private const string REQUEST_INPUT_ELEMENT         = "Input";
        private const string REQUEST_OUTPUT_ELEMENT        = "Output";
        private const string REQUEST_ATTRIBUTES_ELEMENT    = "Attributes";
        private const string REQUEST_NAME_ELEMENT          = "Name";
        private const string REQUEST_VERSION_ELEMENT       = "Version";
        private const string REQUEST_ID_ELEMENT            = "Id";
        private const string REQUEST_ELEMENT_EXECUTION     = "Exec";
        private const string REQUEST_INSTANCE_ID_ELEMENT   = "InstId";
        private const string REQUEST_EXECUTION_TIME_ELEMENT= "ExecTime";
        private const string REQUEST_EXCEPTION_MSG_ATTRIBUTE = "ExMsg";
        private const string REQUEST_EXCEPTION_TYPE_ATTRIBUTE = "ExType";
        /// <summary>
        /// Indentation used by WriteRawData to nest the spliced request XML under Input and Output
        /// and to align their end tags.
        /// </summary>
        private const string SIX_SPACES = "      ";
        private const string FOUR_SPACES = "    ";
        /// <summary>
        /// Context property key under which the caller stores the request's input XML string;
        /// WriteContent reads it rather than asking the request, and writes an empty Input when it
        /// is unset.
        /// </summary>
        public const string WRITE_INPUT_DATA = "WriteInputData";

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public RequestSerializer()
        { }

        #region API

        /// <summary>
        /// Gets the write input xml data for a given stream.
        /// </summary>
        public string GetWriteInputData(RequestContext rc, IRequest request)
        {
            return GetWriteData(rc, request, WriteDataEnum.Input);
        }

        public string GetWriteOutputData(RequestContext rc, IRequest request)
        {
            return GetWriteData(rc, request, WriteDataEnum.Output);
        }

        /// <summary>
        /// Serialize the Request to a given XmlWriter - Xml format specified in Design document.
        /// </summary>
        public void Serialize(RequestContext rc, IRequest request, XmlWriter writer)
        {
            // Writes one Request element: the header from the context's RequestAttribute, then the
            // Content built from the context's RequestInstance.
            RequestAttribute reqAttr = rc.RequestArgs.RequestAttribute;
            writer.WriteStartElement(REQUEST_ELEMENT);

            // Serilize Attributes
            WriteHeader( new RequestHeader(reqAttr.Name, reqAttr.Version, reqAttr.Id), writer );

            // Serialize Content
            WriteContent(rc, request, writer);

            writer.WriteEndElement();   // Request
        }

        /// <summary>
        /// Deserialize the given data into a request instance.
        /// </summary>
        public IRequest Deserialize(RequestContext rc, XmlReader reader, out RecordedRequestInstance instance, bool skipOutput)
        {
            // Advances a fresh reader onto its first node; a reader already positioned is left
            // where it is, so several Request elements can be read in turn.
            if(reader.ReadState == ReadState.Initial)
                reader.Read(); // Initial Read

            // Start Request Element
            reader.ReadStartElement(REQUEST_ELEMENT);

            // Read Header
            RequestHeader reqHeader = ReadHeader(reader);

            // Construct the IRequest to deserialize into
            IRequest request = RequestResolver.Resolve(rc, reqHeader.Name, reqHeader.Id.ToString(), reqHeader.Version);

            // Deserialize content into new Request
            ReadContent(rc, reqHeader, request, reader, out instance, skipOutput);

            // End Request Element
            reader.ReadEndElement();

            // The returned request holds the recorded input and, unless skipOutput was set,
            // output; execution details come back through instance.
            return request;
        }

        #endregion

        #region Implementation
        /// <summary>
        /// Gets the write input or output xml data.
        /// </summary>
        private string GetWriteData(RequestContext rc, IRequest request, WriteDataEnum writeDataEnum)
        {
            // No XML declaration and Auto conformance let the request write a fragment, such as
            // several sibling elements, that is later spliced raw into Input or Output.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            settings.Indent = true;

            StringBuilder sb = new StringBuilder();
            using( XmlWriter writer = XmlWriter.Create(sb, settings) )
            {
                if (writeDataEnum == WriteDataEnum.Input )
                    request.WriteRequestInputXml(rc, writer);
                else
                    request.WriteRequestOutputXml(rc, writer);
            }

            // Empty when the request writes nothing; WriteRawData then adds nothing and the
            // element is written empty.
            return sb.ToString();
        }

        // Reformat raw data string so that is seems more readable and orderly in the Xml file.
        private void WriteRawData(string rawDataStr, XmlWriter writer)
        {
            // With no content the surrounding element is closed as self-closing by
            // WriteEndElement, which ReadContent detects through IsEmptyElement.
            if (rawDataStr.Length < 1)
                return;

            // Splitting keeps empty entries, so a trailing newline yields a blank indented line.
            // For "<A/>" + NewLine + "<B/>" the output is a newline, then "      <A/>" and "
            // <B/>" each on its own line, then four spaces before the end tag.
            string[] strArr = rawDataStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // if multiple lines, then out them on delineated lines for better readability in the Xml file.
            for (int i = 0; i < strArr.Length; i++)
            {
                if (i == 0)
                    writer.WriteRaw( Environment.NewLine );

                // WriteRaw does no escaping or checking, so the request's text must already be
                // well-formed XML.
                writer.WriteRaw( SIX_SPACES + strArr[i] + Environment.NewLine );
            }

            // Line up end tag with start tag
            writer.WriteRaw( FOUR_SPACES );
        }

        private void WriteContent(RequestContext rc, IRequest request, XmlWriter writer)
        {
            writer.WriteStartElement(REQUEST_CONTENT_ELEMENT);

            writer.WriteStartElement(REQUEST_INPUT_ELEMENT);

            // If reading input failed, the exception's message and type go on Input as attributes
            // instead of data; ReadContent rejects such a recording.
            if (rc.RequestInstance.InputDataException == null)
            {
                // Convert.ToString turns an unset property into an empty string, which
                // WriteRawData skips.
                string inputData = Convert.ToString( rc.GetProperty(RequestSerializer.WRITE_INPUT_DATA) );
                WriteRawData(inputData, writer); // Write the Xml DataMembers.
            }
            else
            {
                writer.WriteAttributeString(REQUEST_EXCEPTION_MSG_ATTRIBUTE, rc.RequestInstance.InputDataException.RequestXmlMessage());
                writer.WriteAttributeString(REQUEST_EXCEPTION_TYPE_ATTRIBUTE, rc.RequestInstance.InputDataException.RequestXmlType());
            }

            writer.WriteEndElement(); // Input Data

            // Exec carries optional exception attributes plus InstId and ExecTime children, in the
            // order ReadContent expects them.
            writer.WriteStartElement(REQUEST_ELEMENT_EXECUTION);
            if (rc.RequestInstance.ExecutionException != null)
            {
                writer.WriteAttributeString(REQUEST_EXCEPTION_MSG_ATTRIBUTE, rc.RequestInstance.ExecutionException.RequestXmlMessage());
                writer.WriteAttributeString(REQUEST_EXCEPTION_TYPE_ATTRIBUTE, rc.RequestInstance.ExecutionException.RequestXmlType());
            }
            writer.WriteElementString(REQUEST_INSTANCE_ID_ELEMENT, rc.RequestInstance.InstanceId.ToString());
            // TimeSpan.ToString gives the invariant form, e.g. 00:00:01.5000000 for 1.5 seconds,
            // which TimeSpan.Parse reads back.
            writer.WriteElementString(REQUEST_EXECUTION_TIME_ELEMENT, rc.RequestInstance.ExecutionTime.ToString());
            writer.WriteEndElement(); // Execution Data

            writer.WriteStartElement(REQUEST_OUTPUT_ELEMENT);
            // Output is asked for only when input and execution both succeeded; otherwise the
            // element stays empty.
            if (rc.RequestInstance.InputDataException == null && rc.RequestInstance.ExecutionException == null)
            {
                try
                {
                    string outputData = GetWriteOutputData(rc, request);
                    WriteRawData(outputData, writer); // Write the Xml DataMembers.
                }
                catch (Exception ex)
                {
                    // A failure while writing output is stored on the instance and written as
                    // attributes instead of being thrown, so the rest of the recording is still
                    // produced.
                    rc.RequestInstance.OutputDataException =
                        new RequestRuntimeException("Writing output data for request failed.",
                                                     ex,
                                                     rc.RequestArgs,
                                                     RequestRuntimeExceptionEnum.WriteRequestOutputXML);

                    writer.WriteAttributeString(REQUEST_EXCEPTION_MSG_ATTRIBUTE, rc.RequestInstance.OutputDataException.RequestXmlMessage());
                    writer.WriteAttributeString(REQUEST_EXCEPTION_TYPE_ATTRIBUTE, rc.RequestInstance.OutputDataException.RequestXmlType());
                }
            }
            writer.WriteEndElement(); // Output Data
            writer.WriteEndElement(); // Content
        }

        /// <summary>
        /// Reads Content in write order: Input into the request, Exec into a new
        /// RecordedRequestInstance, then Output into the request or skipped. Each step expects the
        /// reader on the element WriteContent wrote next.
        /// </summary>
        private void ReadContent(RequestContext rc, RequestHeader reqHeader, IRequest request, XmlReader reader, out RecordedRequestInstance instance, bool skipOutput)
        {
            // ClassId comes from the header id; the random InstanceId set by the base constructor
            // is replaced by the recorded one below.
            instance = new RecordedRequestInstance(reqHeader.Id);

            // Read Input data
            reader.ReadStartElement(REQUEST_CONTENT_ELEMENT);

            // Attributes on Input mean an input exception was recorded instead of data, so there
            // is nothing to load and the recording is refused.
            if (reader.AttributeCount > 0)
            {
                throw new RequestRuntimeException("Invalid Recorded Request - Input data contains an exception.",
                                                   null, request.GetType(), instance.ClassId, instance.InstanceId,
                                                    RequestRuntimeExceptionEnum.ReadRequestInputXML);
            }

            // Emptiness must be taken before ReadStartElement: a self-closing Input has no end
            // tag, so ReadEndElement is called only for non-empty elements.
            bool wasEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement(REQUEST_INPUT_ELEMENT);
            if (!wasEmptyElement)
            {
                try
                {
                    request.ReadRequestInputXml(rc, reader, reqHeader.Version);
                }
                catch (Exception ex)
                {
                    // Any error from the request's own parser is wrapped with the
                    // ReadRequestInputXML category and the instance ids.
                    throw new RequestRuntimeException( String.Empty,
                                                        ex, request.GetType(), instance.ClassId, instance.InstanceId,
                                                        RequestRuntimeExceptionEnum.ReadRequestInputXML);
                }

                reader.ReadEndElement(); // Input Data
            }

            // Read Execution data
            if (reader.AttributeCount > 0)
            {
                // A recorded execution failure is kept as data on the instance, not thrown, so the
                // request still loads; GetAttribute yields null for an absent attribute.
                instance.RecordedExecutionExceptionMessage = reader.GetAttribute(REQUEST_EXCEPTION_MSG_ATTRIBUTE);
                instance.RecordedExecutionExceptionTypeStr = reader.GetAttribute(REQUEST_EXCEPTION_TYPE_ATTRIBUTE);
            }
            reader.ReadStartElement(REQUEST_ELEMENT_EXECUTION);
            instance.InstanceId = new Guid(reader.ReadElementString(REQUEST_INSTANCE_ID_ELEMENT));
            // Parses the text written from ExecutionTime; a malformed value makes TimeSpan.Parse
            // throw.
            instance.RecordedExecutionTime = TimeSpan.Parse(reader.ReadElementString(REQUEST_EXECUTION_TIME_ELEMENT));
            reader.ReadEndElement(); // REQUEST_ELEMENT_EXECUTION

            // Read Output data
            if (reader.AttributeCount > 0)
            {
                // Attributes on Output mean writing output failed during recording, so there is no
                // recorded output for validation.
                throw new RequestRuntimeException("Invalid Recorded Request - Output data contains an exception, validation cannot occur.",
                                                   null, request.GetType(), reqHeader.Id, instance.InstanceId,
                                                    RequestRuntimeExceptionEnum.ReadRequestOutputXML);
            }

            if (skipOutput)
            {
                // Skip moves past the whole Output element, children included, without calling the
                // request's output parser.
                reader.Skip();
            }
            else
            {
                wasEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement(REQUEST_OUTPUT_ELEMENT);
                if (!wasEmptyElement)
                {
                    try
                    {
                        request.ReadRequestOutputXml(rc, reader, reqHeader.Version);
                    }
                    catch (Exception ex)
                    {
                        throw new RequestRuntimeException( String.Empty,
                                                            ex, request.GetType(), instance.ClassId, instance.InstanceId,
                                                            RequestRuntimeExceptionEnum.ReadRequestOutputXML);
                    }
                    reader.ReadEndElement(); // Output Data
                }
            }

            // End Content
            reader.ReadEndElement();
        }

        #region Header
        /// <summary>
        /// Write the header data for the request.
        /// </summary>
        private void WriteHeader(RequestHeader header, XmlWriter writer)
        {
            // Name, Version and Id are written in the order ReadHeader reads them;
            // ReadElementString fails if that order changes.
            writer.WriteStartElement(REQUEST_ATTRIBUTES_ELEMENT);
            writer.WriteElementString(REQUEST_NAME_ELEMENT, header.Name);
            writer.WriteElementString(REQUEST_VERSION_ELEMENT, header.Version.ToString());
            writer.WriteElementString(REQUEST_ID_ELEMENT, header.Id.ToString());
            writer.WriteEndElement(); // Attributes
        }

        /// <summary>
        /// Read the header data for the request.
        /// </summary>
        private RequestHeader ReadHeader(XmlReader reader)
        {
            reader.ReadStartElement(REQUEST_ATTRIBUTES_ELEMENT);
            String name = reader.ReadElementString(REQUEST_NAME_ELEMENT);
            // Int64.Parse and the Guid constructor throw FormatException on malformed header text.
            Int64 version = Int64.Parse( reader.ReadElementString(REQUEST_VERSION_ELEMENT) );
            Guid id = new Guid( reader.ReadElementString(REQUEST_ID_ELEMENT) );
            reader.ReadEndElement(); // Attributes

            return new RequestHeader(name, version, id);
        }

        #endregion
        #endregion
    }

}
