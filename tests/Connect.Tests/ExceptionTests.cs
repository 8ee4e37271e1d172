/*
 * Checks how error codes become text: the parser's lookup of a description for a known and an
 * unknown code, the message built from an error and its parameters, and the message of an
 * IndexingServiceException with and without an error.
 */
using System.Collections.Generic;
using Connect.Exceptions;
using elraRo.Client.ServiceException;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// Error-code descriptions (004) and the service exceptions (005).
    /// </summary>
    public class ExceptionTests
    {
        [Fact]
        public void ErrorCodeDescriptionOfKnownAndUnknownCodes()
        {
            Assert.Equal("The path does not exist.", ServiceExceptionParser.GetErrorCodeDescription("102"));
            // An unknown code is expected to throw KeyNotFoundException, not to return null or a
            // default text.
            Assert.Throws<KeyNotFoundException>(() => ServiceExceptionParser.GetErrorCodeDescription("999"));
        }

        [Fact]
        public void ConstructMessageWithAndWithoutParameters()
        {
            Assert.Equal("InvalidPath [103] (x, y)", ServiceException.ConstructMessage(IndexingServiceError.InvalidPath, new[] { "x", "y" }));
            // With null parameters the message keeps the space after the bracketed code but has no
            // parentheses.
            Assert.Equal("InvalidPath [103] ", ServiceException.ConstructMessage(IndexingServiceError.InvalidPath, null));
        }

        [Fact]
        public void IndexingServiceExceptionMessageWithAndWithoutCode()
        {
            var withCode = new IndexingServiceException(IndexingServiceError.NotExistPath, @"C:\missing");
            Assert.Equal("IndexingServiceErrCodes:102:NotExistPath", withCode.Message);

            // With no error code, the message is the default text of System.Exception.
            Assert.Equal("Exception of type 'Connect.Exceptions.IndexingServiceException' was thrown.", new IndexingServiceException().Message);
        }
    }
}
