/*
 * Wraps a System.IO.Packaging zip package that holds a request recording and its summaries as XML
 * parts at fixed paths. Instances come only from Create or Open, which open the package file, and
 * Close must be called before the object is dropped. The stream properties fetch a part by its
 * fixed path and add an empty text/xml part when it is missing. StreamExists, DeleteStream and
 * GetNewStream check, remove or replace parts explicitly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;

namespace Connectivity.Request.Runtime.Serialization
{
	/// <summary>
	/// A RequestPackage is a Zip file with a specific directory structure.
	///   Proposed Structure:
	///    ...Manifest
	///      Manifest.xml
	///    ...Record
	///      Recording.xml
	///      RecordSummary.xml
	///    ...Compatibility
	///      CompatibilitySummary.xml
	///     ...Replay
	///       ReplaySummary.xml
	/// </summary>
	internal class RequestPackage
	{
        #region Paths
        /// <summary>
        /// Part paths relative to the package root; each goes through PackUriHelper.CreatePartUri
        /// before any lookup, so one string maps to one part.
        /// </summary>
        private static string m_manifestPath = @"Manifest\Manifest.xml";
        private static string m_recordingPath = @"Record\Recording.xml";
        private static string m_recordSummaryPath = @"Record\RecordSummary.xml";
        private static string m_compatibilitySummaryPath = @"Compatibility\CompatibilitySummary.xml";
        private static string m_replaySummaryPath = @"Replay\ReplaySummary.xml";
        private static string m_replaySummaryPathTemp = @"Replay\ReplaySummaryTemp.xml";
        #endregion

		/// <summary>
		/// Create static Method must be used to Construct RequestPackages.
        /// Creates an new Zip file at the path specified.
		/// </summary>
		/// <param name="packagePath"></param>
		/// <returns></returns>
		public static RequestPackage Create(string packagePath)
		{
			// FileMode.Create makes a new package file, overwriting one already at the path.
			return new RequestPackage(packagePath, FileMode.Create);
		}

        /// <summary>
        /// Opens a RequestPackage that has already been created.
        /// </summary>
        public static RequestPackage Open(string packagePath)
        {
            // FileMode.Open requires the file to exist; Package.Open throws otherwise.
            return new RequestPackage(packagePath, FileMode.Open);
        }

		#region Data Members
		private Package m_package;
		private string m_packagePath;
		private bool m_isOpen;
		#endregion

		#region Properties

        public string Path { get { return m_packagePath; } }

		/// <summary>
		/// Reading any of these properties creates its part if absent, so merely asking for a
		/// stream adds an empty part to the package.
		/// </summary>
		public Stream ManifestStream
		{
			get
			{
				return GetStream(m_manifestPath);
			}
		}
		public Stream RecordingStream
		{
			get
			{
				return GetStream(m_recordingPath);
			}
		}
		public Stream RecordSummaryStream
		{
			get
			{
				return GetStream(m_recordSummaryPath);
			}
		}
		public Stream CompatibilitySummaryStream
		{
			get
			{
				return GetStream(m_compatibilitySummaryPath);
			}
		}
		public Stream ReplaySummaryStream
		{
			get
			{
				return GetStream(m_replaySummaryPath);
			}
		}
        public Stream ReplaySummaryStreamTemp
        {
            get
            {
                return GetStream(m_replaySummaryPathTemp);
            }
        }

        #endregion

		#region API

        /// <summary>
        /// Returns a stream on a freshly created part with the given content type. An existing part
        /// at the path is deleted first when replaceExisting is true; otherwise a plain Exception
        /// is thrown and the existing data is left alone.
        /// </summary>
        public Stream GetNewStream(string relFilePath, string contentType, bool replaceExisting)
        {
            // See if a stream already exists at this specified file path.
            if (StreamExists(relFilePath))
            {
                if (replaceExisting)
                {
                    Uri oldPartUri = PackUriHelper.CreatePartUri(new Uri(relFilePath, UriKind.Relative));
                    if (m_package.PartExists(oldPartUri))
                        m_package.DeletePart(oldPartUri);
                }
                else
                {
                    throw new Exception("RequestPackage.AddStream() - relFilePath ('"+relFilePath+"') already exists.");
                }
            }

            // Create a new part, based on the Uri
            Uri partUri = PackUriHelper.CreatePartUri(new Uri(relFilePath, UriKind.Relative));

            // Add this part to the package and create a stream.
            m_package.CreatePart(partUri, contentType);

            // The part was just created, so FileMode.Open opens it empty.
            return m_package.GetPart(partUri).GetStream(FileMode.Open);
        }

        /// <summary>
        /// Replaces the replay summary.
        /// </summary>
        public void ReplaceReplaySummaryStream(Stream replaceStream)
        {
            // Deleting first and letting the getter recreate the part gives an empty target, so no
            // bytes of a longer old summary remain after the copy.
            DeleteStream( m_replaySummaryPath);

            using (Stream target = ReplaySummaryStream)
            {
                CopyStream(replaceStream, target);
            }
        }

        /// <summary>
        /// Copies in 4096-byte chunks from the source's current position until Read returns 0;
        /// neither stream is rewound or closed here.
        /// </summary>
        private static void CopyStream(Stream source, Stream target)
        {
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }

        public void DeleteReplaySummaryStreamTemp()
        {
            DeleteStream(m_replaySummaryPathTemp);
        }

        /// <summary>
        /// Checks only the three parts a recording needs, using StreamExists so no missing part
        /// gets created. With the recording and summary absent, errorString becomes "Missing Files:
        /// Record\Recording.xml, Record\RecordSummary.xml" and the result is false; an empty
        /// errorString means valid.
        /// </summary>
        public bool IsValidRecordingPackage(out string errorString)
        {
            errorString = string.Empty;

            List<String> missingFiles = new List<string>();

            if (!StreamExists(m_manifestPath))
                missingFiles.Add(m_manifestPath) ;
            if(!StreamExists(m_recordingPath))
                missingFiles.Add(m_recordingPath);
            if(!StreamExists(m_recordSummaryPath))
                missingFiles.Add(m_recordSummaryPath);

            if(missingFiles.Count > 0)
            {
                errorString += "Missing Files: ";
                for (int i = 0; i < missingFiles.Count; i++)
                {
                    if (i > 0)
                        errorString += ", ";

                    errorString += missingFiles[i];
                }
            }
            
            return errorString.Length < 1;
        }

		/// <summary>
		/// Must be called before disposing RequestPackage
		/// </summary>
		public void Close()
		{
			// Package.Close saves pending part changes and releases the file; the package can't be
			// used afterwards.
			m_package.Close();
			m_isOpen = false;
		}

		public bool IsOpen { get { return m_isOpen; } }
        public Manifest Manifest
        {
            get
            {
                // Builds a new Manifest from the package on every read; nothing is cached here.
                return Manifest.GetManifestFromPackage(this);
            }
        }
        #endregion

        private RequestPackage(string packagePath, FileMode fMode)
		{
			m_package = Package.Open(packagePath, fMode);
			m_packagePath = packagePath;
			m_isOpen = true;
		}

		/// <summary>
		/// Creates a missing part with content type text/xml and then opens it, so callers get a
		/// stream rather than an error for an absent part.
		/// </summary>
		private Stream GetStream(string path)
		{
            // Parse the Uri
            Uri partUri = PackUriHelper.CreatePartUri(new Uri(path, UriKind.Relative));

            // Create the new Part in the package
            if (!m_package.PartExists(partUri))
                m_package.CreatePart(partUri, "text/xml");

            // Get a stream.
            return m_package.GetPart(partUri).GetStream(FileMode.Open);
		}

        private bool StreamExists( string path )
        {
            Uri partUri = PackUriHelper.CreatePartUri(new Uri(path, UriKind.Relative));
            return m_package.PartExists(partUri);
        }

        private void DeleteStream( string path )
        {
            Uri partUri = PackUriHelper.CreatePartUri(new Uri(path, UriKind.Relative));
            if (m_package.PartExists(partUri))
                m_package.DeletePart(partUri);
        }
	}

}
