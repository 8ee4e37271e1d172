using System;
using System.Collections.Generic;
using System.Configuration;
using Connectivity.Request.Runtime;
using Connectivity.Request.Runtime.Attributes;
using Connectivity.Request.VDrive.Currency;
using Connectivity.Request.VDrive.Requests;

namespace Connectivity.Request.VDrive
{
    /// <summary>
    /// Runs the requests to the VDrive services through the request runtime, one request a
    /// service operation, recording them when started with a recording path.
    /// </summary>
    public static class VDriveRequestManager
    {
        private static readonly Type[] m_requestTypes =
        {
            typeof(GetConfigurationRequest), typeof(SetConfigurationRequest), typeof(PingRequest),
            typeof(DiscoverRequest), typeof(GetSharedFoldersRequest), typeof(ManageRequest), typeof(UnManageRequest)
        };

        private static RequestRuntime m_runtime;
        private static RequestRecorder m_recorder;

        /// <summary>
        /// Starts the request runtime; with a recording path every request is recorded into the
        /// package at that path.
        /// </summary>
        public static void Start(string recordingPath)
        {
            m_runtime = new RequestRuntime(new VDriveRequestLibrary(recordingPath));
            m_runtime.Start();
        }

        /// <summary>
        /// Stops the runtime, which closes the recording; a second call does nothing.
        /// </summary>
        public static void Stop()
        {
            if (m_runtime == null) { return; }
            m_runtime.Stop();
            m_runtime = null;
        }

        public static string GetApplicationSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        public static VDriveConfiguration GetVDriveConfiguration(string hostName)
        {
            return Execute(new GetConfigurationRequest { HostName = hostName }).Configuration;
        }

        public static VDriveConfiguration SetVDriveConfiguration(string hostName, VDriveConfiguration configuration)
        {
            return Execute(new SetConfigurationRequest { HostName = hostName, Configuration = configuration }).Result;
        }

        public static List<SharedFolder> GetSharedFolders(string hostName)
        {
            return Execute(new GetSharedFoldersRequest { HostName = hostName }).Folders;
        }

        public static SharedFolder Manage(string hostName, string localPath, string description, string substPath)
        {
            return Execute(new ManageRequest { HostName = hostName, LocalPath = localPath, Description = description, SubstPath = substPath }).Folder;
        }

        public static SharedFolder UnManage(string hostName, string path)
        {
            return Execute(new UnManageRequest { HostName = hostName, Path = path }).Folder;
        }

        /// <summary>
        /// False when no VDrive service answers on the host.
        /// </summary>
        public static bool Ping(string hostName)
        {
            return Execute(new PingRequest { HostName = hostName }).Online;
        }

        /// <summary>
        /// The hosts on which a VDrive service answers.
        /// </summary>
        public static string[] Discover()
        {
            return Execute(new DiscoverRequest()).HostNames;
        }

        private static T Execute<T>(T request) where T : IRequest
        {
            RequestExecutor executor = m_recorder != null ? m_recorder.RequestExecutor : m_runtime.RequestExecutor;
            executor.Execute(request);
            return request;
        }

        /// <summary>
        /// Registers the VDrive requests, and creates the recorder, when the runtime starts.
        /// </summary>
        private class VDriveRequestLibrary : IRequestLibrary
        {
            private string m_recordingPath;

            public VDriveRequestLibrary(string recordingPath)
            {
                m_recordingPath = recordingPath;
            }

            public void RequestRuntimeStart()
            {
                foreach (Type requestType in m_requestTypes)
                {
                    RequestAttribute reqAttr = (RequestAttribute)Attribute.GetCustomAttribute(requestType, typeof(RequestAttribute));
                    m_runtime.RegistryService[reqAttr.Id.ToString()] = requestType;
                }
                if (m_recordingPath != null) { m_recorder = m_runtime.CreateRequestRecorder(m_recordingPath, false); }
            }

            /// <summary>
            /// The runtime has closed the recorder by now; requests no longer go to it.
            /// </summary>
            public void RequestRuntimeStop()
            {
                m_recorder = null;
            }
        }
    }
}
